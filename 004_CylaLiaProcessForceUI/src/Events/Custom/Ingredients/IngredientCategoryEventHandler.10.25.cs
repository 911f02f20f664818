namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using System;
    using System.IO;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    /// <summary>
    ///     Internal Class
    ///     Form type: Ingredient Category
    ///     Form type code: DORBEFEN_IdgCategory
    ///     Description: Event Handler Class for Ingredient Category
    /// </summary>

    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region Events

        /// <summary>
        ///     Occures after data is loaded
        /// </summary>
        /// <param name="FormUID">Form Unique Identifyer</param>
        /// <param name="itemEvent">Basic Item Event Properties</param>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        ///     Occures after form is loaded but not visible yet
        /// </summary>
        /// <param name="FormUID">Form Unique Idenetifyer</param>
        /// <param name="itemEvent">Basic Item Event Properties</param>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);

            // Any failure while reading the layout file falls back to the fixed size below, so
            // opening the form never fails because of a missing or unreadable layout file.
            try
            {
                // The layout path is resolved against the process's current working directory, not
                // the assembly location.
                var defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                var defaultHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");

                // A zero from either lookup means the size could not be read from the layout, so
                // both values are discarded rather than mixing one read value with one fallback
                // value.
                if (defaultWidth == 0 || defaultHeight == 0)
                {
                    // Fixed fallback size. The catch block uses the same pair, so change both
                    // together.
                    resizer = new Helpers.RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new Helpers.RectangleResizer(defaultWidth, defaultHeight);
                }
            }
            catch (Exception)
            {
                resizer = new Helpers.RectangleResizer(230, 560);
            }

            // This is set only after every path above has assigned a resizer, so resizing never
            // starts without one.
            isInitResizing = true;
        }

        /// <summary>
        ///     Occures after form is unloaded
        /// </summary>
        /// <param name="FormUID">Form Unique Identifyer</param>
        /// <param name="itemEvent">Basic Item Event Properties</param>
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        ///     Occurs after a form is activated
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
        }

        #endregion Events
    }
}
