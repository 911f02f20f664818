/*
 * On form load, builds a RectangleResizer from the default height and width that RectangleResizer
 * reads from the ingredient category form's XML under the prefix "DORBEFEN_IGDCAT_". It falls back
 * to 230 by 560 when either read throws or returns zero, then raises isInitResizing. The other
 * event overrides are empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [ExtremelyVerbose]
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremelyVerbose]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The XML path is resolved against Environment.CurrentDirectory, so the result
                // depends on the process's working directory rather than the assembly's location.
                int height = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int width = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero in either dimension discards both; for example, height 400 with width 0
                // still yields 230 by 560.
                if (height == 0 || width == 0)
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception) { resizer = new RectangleResizer(230, 560); }
            // This runs after every branch, including the catch, so the flag is set on every load.
            isInitResizing = true;
        }

        [ExtremelyVerbose]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremelyVerbose]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremelyVerbose]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
