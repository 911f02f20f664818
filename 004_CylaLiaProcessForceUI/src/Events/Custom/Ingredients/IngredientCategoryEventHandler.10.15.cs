/*
 * Handles events for the DORBEFEN_IdgCategory form: on form load it builds a RectangleResizer from
 * the height and width read from the form's XML layout, falling back to 230 by 560. The other
 * overrides only pass their events to the base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both sizes are read from the same XML file with the same item prefix, resolved
                // against the current working directory.
                int defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int defautlWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                
                // A zero from either lookup makes both sizes fall back to the 230 height and 560
                // width.
                if (defaultHeight == 0 || defautlWidth == 0)
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new RectangleResizer(defaultHeight, defautlWidth);
                }

            }
            catch (Exception)
            {
                // Any exception from the lookups gives the same fallback, so form loading
                // continues.
                resizer = new RectangleResizer(230, 560);
            }

            // The resizer has been assigned on every path before this flag is set and the base
            // handler runs.
            isInitResizing = true;
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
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
