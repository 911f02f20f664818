/*
 * Refreshes the ingredient category form after a watched field is validated by reading the form
 * into a new ingredient category document and writing it straight back. The other item-event
 * overrides do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using Core.UI.Attributes;
    using Core.UI.Events;
    using System;
    using API.Core;
    using API.Documents.Ingredients;
    using Core.Exceptions;
    using Core.UI.Tools;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [Log(AttributePriority = Int32.MaxValue)]
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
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
            // Acts only when the value actually changed and the item's ID is in
            // validatingControls; unchanged or unlisted items leave the form untouched.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // A new document is created for each validation, so no state carries over between
                // events.
                var filter = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                try
                {
                    // Freezing holds off redraws during the read-and-write round trip. The finally
                    // block unfreezes even when loading throws, so the form never stays frozen.
                    form.Freeze(true);
                    (filter as UIUDOBean).LoadFromForm(form);
                    (filter as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Failures are shown on the status bar and registered rather than rethrown, so
                    // the event handler still returns normally.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }

            }


        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
