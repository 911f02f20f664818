/*
 * Sets up resizing for the ingredient category form when it loads. Default height and width are
 * read from the form's XML definition under a control prefix, and a RectangleResizer is built from
 * them, with a fixed 230 by 560 fallback. The other overridden events are empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.IO;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Events.Helpers.Factories;
using CylaLia.Core.UI.Controls;
using DBO = CylaLia.ProcessForce.UI.Events.Database;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both lookups read the same XML file, resolved against the process's current
                // directory, so the result depends on that directory at load time.
                var height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                var width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero in either dimension counts as missing, so both fall back together. For
                // example, height 300 with width 0 still gives 230 by 560.
                if (height == 0 || width == 0)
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
                // Any exception from the lookups falls back to the same fixed size, so a failed
                // read doesn't stop the form load.
                resizer = new RectangleResizer(230, 560);
            }

            // Set only after resizer has been assigned on every path above.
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
    }
}
