/*
 * Builds a resizer when the form finishes loading, taking default dimensions from the form's XML
 * layout and falling back to fixed ones; the other event overrides are empty.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using System.IO;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; the resize setup below runs only
    /// for forms of that type.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region Events

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        private bool isInitResizing;
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The path is relative to the process working directory, so the start directory
                // decides which layout file is read.
                var width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                var height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero in either dimension discards both, so a read value is never paired with a
                // fixed one.
                if (width== 0 || height == 0)
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    // Height comes first, matching the fallback of 230 high by 560 wide.
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                // Any exception while reading the layout gives the same fallback size.
                resizer = new RectangleResizer(230, 560);
            }
            // Reached on every path, after the resizer is assigned.
            isInitResizing = true;
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion

    }
}
