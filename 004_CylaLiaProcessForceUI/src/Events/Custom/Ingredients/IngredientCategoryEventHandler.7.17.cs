/*
 * Routes item events for the form bound to "DORBEFEN_IdgCategory". Double-click, matrix link,
 * matrix collapse and matrix load events are passed on to the matching ProcessForceForm method.
 * Each is first wrapped through BaseEvent with ApplicationForms. Validation is handled here: when
 * a changed item is in validatingControls, a new ingredient-category document reads the form and
 * writes back to it, refreshing dependent fields.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // If the form is missing or is not a ProcessForceForm, the cast yields null and the
            // event is ignored.
            var baseForm = this.GetForm(itemEvent.FormUID) as ProcessForceForm;
            if (baseForm == null) return;
            baseForm.OnDoubleClick(itemEvent.BaseEvent(this.ApplicationForms));
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var baseForm = this.GetForm(itemEvent.FormUID) as ProcessForceForm;
            if (baseForm == null) return;
            baseForm.OnMatrixLinkPressed(itemEvent.BaseEvent(this.ApplicationForms));
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var baseForm = this.GetForm(itemEvent.FormUID) as ProcessForceForm;
            if (baseForm == null) return;
            baseForm.OnMatrixCollapsePressed(itemEvent.BaseEvent(this.ApplicationForms));
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // A validate with no edit leaves the form untouched.
            if (itemEvent.ItemChanged)
            {
                if (validatingControls.Contains(itemEvent.ItemUID))
                {
                    // The document starts without a key; its content comes wholly from the form in
                    // the round trip below.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oIdgCategory) as IIngredientCategory;
                    try
                    {
                        // Freezing stops redraws during the round trip; the finally block
                        // unfreezes it even after a failure.
                        form.Freeze(true);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception exc)
                    {
                        // The error is shown and registered but not rethrown, so the validate
                        // event still completes.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The same forwarding pattern as the other matrix events, used here for matrix load.
            var baseForm = this.GetForm(itemEvent.FormUID) as ProcessForceForm;
            if (baseForm == null) return;
            baseForm.OnMatrixLoad(itemEvent.BaseEvent(this.ApplicationForms));
        }
    }
}
