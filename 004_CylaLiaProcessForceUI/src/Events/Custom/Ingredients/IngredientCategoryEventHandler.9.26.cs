/*
 * After the form tied to the DORBEFEN_IdgCategory event loads, its default height and width are
 * read from the form's XML definition to build the resizer, with a fixed 230 by 560 fallback. The
 * other overrides only call the base handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
            try
            {
                // Both sizes come from the same XML file and control-id prefix, and the path is
                // built from the current working directory.
                int height = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int width = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero from either lookup discards both values, so height 400 with width 0 still
                // gives 230 by 560.
                if (height == 0 || width == 0)
                    resizer = new RectangleResizer(230, 560);
                else
                    resizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                // Any exception from either lookup ends in the same fallback size.
                resizer = new RectangleResizer(230, 560);
            }
            // This is set after every branch, so resizing counts as initialised even with the
            // fallback size.
            isInitResizing = true;
        }

        public override void OnFormUnLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDeactivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
        }
    }
}
