/*
 * Sizes the ingredient category form when it loads: the default height and width are read from the
 * form's XML layout using an element prefix. If either value is zero, or reading fails, it falls
 * back to 230 by 560. The load handler then sets the initial-resize flag; unload and data-load
 * only pass through to the base handler.
 */
using System;
using System.IO;
using System.Windows.Forms;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.UI.Events.Helpers;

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
            try
            {
                // Both calls read the same file with the same prefix, and the path depends on the
                // process's current directory.
                int height = RectangleResizer.GetDefaultHeight(Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int width = RectangleResizer.GetDefaultWidth(Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero in either dimension counts as no usable size.
                if (height == 0 || width == 0)
                    this.resizer = new RectangleResizer(230, 560);
                else
                    this.resizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                // Any failure gets the same default, so a resizer always exists before the flag is
                // set.
                this.resizer = new RectangleResizer(230, 560);
            }

            this.isInitResizing = true;
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Activate and deactivate are handled here as no-ops, without calling the base handler.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
