/*
 * Handles SAP Business One item events for a print-parameters form, wrapping each one in
 * startHandlingEvent and finishHandlingEvent. On a matrix load, it builds a UserForm from the
 * triggering form, runs an advanced initialization event on the matching form while that form is
 * frozen and hidden, and then closes it. The other overrides only call the base handler inside the
 * same wrapper.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Events.FormEvents;
using CylaLia.Core.UI.ViewObjects;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Logic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            startHandlingEvent(FormUID, itemEvent);

            var App = ProcessForceAddon.UIApplication.GetApp();
            Form form = App.Forms.Item(FormUID);
            // The UserForm takes the triggering form's type, type count and business object type,
            // and its UID is then used to find the destination form.
            var form2 = new UserForm(form.Type, form.TypeCount, form.BusinessObject.Type);
            form2.UDOObjectType = form.UDFFormUID;

            var destForm = App.Forms.Item(form2.UID);
            // Freezing and hiding the destination form keep it from redrawing or showing while it
            // is initialized, and it is unfrozen before it is closed.
            destForm.Freeze(true);
            destForm.Visible = false;
            var eve = new InitializeFormAdvancedEvent(form2, itemEvent, false);
            // The handler is attached before HandleEvent so that it runs after the initialization
            // action.
            eve.OnAfterAction += new System.EventHandler(HandlingFormOpenAfter);
            eve.HandleEvent();
            destForm.Freeze(false);
            destForm.Close();
            finishHandlingEvent(FormUID, itemEvent);

        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            startHandlingEvent(FormUID, itemEvent);
            base.OnDataSourceLoadBefore(FormUID, ref itemEvent);
            finishHandlingEvent(FormUID, itemEvent);
        }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            startHandlingEvent(FormUID, itemEvent);
            base.OnFormLoadBefore(FormUID, ref itemEvent);
            finishHandlingEvent(FormUID, itemEvent);
        }
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            startHandlingEvent(FormUID, itemEvent);
            base.OnFormUnLoadBefore(FormUID, ref itemEvent);
            finishHandlingEvent(FormUID, itemEvent);
        }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            startHandlingEvent(FormUID, itemEvent);
            base.OnFormActivateBefore(FormUID, ref itemEvent);
            finishHandlingEvent(FormUID, itemEvent);
        }



    }
}
