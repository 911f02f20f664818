/*
 * Handles item events for one form type. Most overrides only pass the event to the base handler.
 * After validation, a changed value in one of the listed controls makes a category document read
 * the whole form and write itself back. That round trip runs with the form frozen, and any failure
 * is reported rather than thrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateAfter(FormUID, ref itemEvent);
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            // Only a changed value in a control listed in validatingControls triggers the round
            // trip. Other validations stop after the base call.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IIngredientCategory doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.idg_Category) as IIngredientCategory;
                try
                {
                    // Freezing stops redraws while the document reads the form and then writes
                    // back to it. Loading back after reading lets the document's own handling of
                    // the values reach the screen.
                    form.Freeze(true);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // The exception is shown on the status bar with its message and then
                    // registered, but not rethrown.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when loading fails.
                    form.Freeze(false);
                }
            }
        }

        [Log]
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }
    }
}
