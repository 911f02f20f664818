/*
 * Handles events for the ingredient category form. After the form loads, it builds a resizer from
 * the default height and width read from the form's XML layout, falling back to 230 by 560, and
 * then sets the initial-resize flag; the other overridden handlers do nothing.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Catalogs;
using CylaLia.ProcessForce.Constants;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients {
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal partial class IngredientCategoryEventHandler : ApplicationItemEvent {

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent) {
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                // Both sizes come from the same layout file, located relative to the current
                // working directory rather than the executable's folder.
                var height = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                var width = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero in either dimension discards both, so a read value is never paired with a
                // default.
                if (height == 0 || width == 0) {
                    resizer = new RectangleResizer(230, 560);
                } else {
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception) {
                // Any exception while reading the sizes also falls back to 230 by 560.
                resizer = new RectangleResizer(230, 560);
            }

            // Every path reaches this line with resizer already assigned.
            isInitResizing = true;
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent) {
        }
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent) {
        }
    }
}
