/*
 * Sizes the form when it loads and passes later data loads to a resizer. On form load, it builds a
 * RectangleResizer from the default height and width read from the form's XML layout file, or from
 * a fixed 230 by 560 size. It then sets isInitResizing. Data-source loads reach the resizer only
 * after it exists.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.IO;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // resizer stays null until OnFormLoadAfter runs, so a data load arriving earlier is
            // skipped instead of throwing.
            if (resizer != null)
                resizer.FormDataLoad(FormUID);
        }


        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width are each read from the form's layout file under the
                // "DORBEFEN_IGDCAT_" prefix. The path is built from the current directory, so it only
                // resolves when the process starts in the add-on's folder.
                int height = RectangleResizer.GetDefaultHeight(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int width = RectangleResizer.GetDefaultWidth(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // If either read gives zero, both dimensions fall back to 230 high and 560 wide,
                // so no side is ever zero.
                if (height == 0 || width == 0)
                    resizer = new RectangleResizer(230, 560);
                else
                {
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                // Any exception while reading the layout file, such as a missing file, gives the
                // same 230 by 560 fallback, so loading the form continues.
                resizer = new RectangleResizer(230, 560);
            }
            // This is reached on both the success path and the fallback path, so a resizer always
            // exists once this flag is true.
            isInitResizing = true;
        }

        /// <summary>
        /// Unload, activate and deactivate take no action for this form.
        /// </summary>
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
