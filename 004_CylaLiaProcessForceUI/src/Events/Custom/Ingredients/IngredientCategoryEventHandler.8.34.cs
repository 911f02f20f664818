/*
 * Handles item events on the DORBEFEN_IdgCategory form, where only the after-validate event does
 * any work. When a control listed in validatingControls reports a changed value, it builds an
 * ingredient category document through the factory, loads it from the form and writes it straight
 * back, so the form shows the document's view of the entered data. Any failure is reported on the
 * status bar and registered, and the form is always unfrozen afterwards.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using Core.UI.Events;
    using Core.UI.Attributes;
    using Core.UI.Tools;
    using Core.Exceptions;
    using API.Documents;
    using API.Documents.Ingredients;
    using API.Core;
    using API.Core.Factory;
    using SAPbouiCOM;
    using PostSharp;
    using PostSharp.Patterns.Diagnostics;
    

    /// <summary>
    /// Handles item events for the form of type DORBEFEN_IdgCategory.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Left empty, so these events pass through without changes to the form.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Skipping unchanged items means leaving a control without editing it does not trigger
            // a reload.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IIngredientCategory udoHandler = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                try
                {
                    // Freezing first lets the load-and-write round trip repaint the form once.
                    form.Freeze(true);
                    (udoHandler as UIUDOBean).LoadFromForm(form);
                    (udoHandler as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // Shows the failure to the user by message key before passing the exception to
                    // the error handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs even after an exception, so a failed refresh never leaves the form
                    // frozen.
                    form.Freeze(false);
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
