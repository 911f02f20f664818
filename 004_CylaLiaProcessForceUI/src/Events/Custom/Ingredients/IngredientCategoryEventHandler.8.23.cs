using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Event handler for Ingredient Category.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Passes straight through to the base handling.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Sets up the resizer from the form layout file's default size; the "DORBEFEN_IGDCAT_" prefix
        /// is passed as given. Any exception falls back to 230 by 560, so loading the form never
        /// fails on a bad or missing file.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            int DefaultHeight;
            int DefaultWidth;
            try
            {
                 DefaultHeight = Helpers.RectangleResizer.GetDefaultHeight(
                    System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"),
                    "DORBEFEN_IGDCAT_");

                 DefaultWidth = Helpers.RectangleResizer.GetDefaultWidth(
                   System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"),
                   "DORBEFEN_IGDCAT_");
                // A zero in either dimension counts as no stored size, and the fixed 230 by 560 is
                // used for both.
                if (DefaultHeight == 0 || DefaultWidth == 0)
                    resizer = new Helpers.RectangleResizer(230, 560);
                 else
                    resizer = new Helpers.RectangleResizer(DefaultHeight, DefaultWidth);

                
            }
            catch (System.Exception)
            {
                resizer = new Helpers.RectangleResizer(230, 560);
            }

            // Set last, once a resizer always exists, so later resizing starts from this size.
            isInitResizing = true;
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
