/*
 * Handles events for the form enabled under "DORBEFEN_IdgCategory". On form load it reads a
 * default height and width from the ingredient category form XML, using the "DORBEFEN_IGDCAT_"
 * prefix, and builds the inherited resizer from them. It falls back to 230 by 560 when either
 * value is zero or reading throws. The other overrides only forward to the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;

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
                // The path is built from Environment.CurrentDirectory, so the lookup depends on
                // the process's working directory.
                int defaultHeight = UI.Events.Helpers.RectangleResizer.GetDefaultHeight(
              System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"),
              "DORBEFEN_IGDCAT_");
                int defaultWidth = UI.Events.Helpers.RectangleResizer.GetDefaultWidth(
                 System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"),
                 "DORBEFEN_IGDCAT_");
                // A zero in either value discards both, so height 300 with width 0 gives 230 by
                // 560.
                if (defaultHeight == 0 || defaultWidth == 0)
                    resizer = new UI.Events.Helpers.RectangleResizer(230, 560);
                else
                    resizer = new UI.Events.Helpers.RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (System.Exception)
            {
                // Any exception while reading the defaults falls back to the same 230 by 560 size.
                resizer = new UI.Events.Helpers.RectangleResizer(230, 560);
            }
            // Set only after resizer has been assigned on every path, and before the base handler
            // runs.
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
