/*
 * Sets up resizing for one form when it loads: OnFormLoadAfter reads the form's default height and
 * width from its XML layout file and builds a RectangleResizer from them, falling back to 230 by
 * 560. The other overrides only forward their events to the base handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.IO;
using CTCore = CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
            try
            {
                // The layout path is built from the process's current directory, so running from
                // another working directory points both lookups at a different file.
                int height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");

                // A zero in either size discards both, so a height of 400 with a width of 0 still
                // yields 230 by 560.
                if (height == default(int) || width == default(int))
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                // Any exception from either lookup gets the same fallback size as a zero result.
                resizer = new RectangleResizer(230, 560);
            }

            // Set only after every branch above has assigned a resizer.
            isInitResizing = true;
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
        }
    }
}
