/*
 * Handles SAP Delivery form events. After a Delivery form loads, it builds a DeliveryFormUpdater
 * and runs it over the form that raised the event. Any failure in that step is shown on the status
 * bar instead of being propagated. HandleEvent accepts only events whose form type matches the
 * Delivery object id, the same id given to the EnableEvent attribute.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using System;
using System.Runtime.CompilerServices;
using NLog;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent(SAPObjectIds.Delivery)]
    class DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler()
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                FormUpdateHandler formUpdateHandler = new DeliveryFormUpdater();
                // The updater receives the event's current form together with the Delivery id, so
                // the same updater type can be told which SAP object it is working on.
                formUpdateHandler.UpdateForm(itemEvent.CurrentForm, SAPObjectIds.Delivery);
            }
            catch (Exception e)
            {
                // The exception is reduced to its message under a fixed message key, and the event
                // handler returns normally.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", e.Message);
                return;
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (
                    !(String.IsNullOrEmpty(DataSelectorHolder.FormUid)) && Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == SAPObjectIds.Delivery)
                {
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The match is on FormTypeEx, the form's type string, not on the individual form UID.
            if (itemEvent.FormTypeEx == SAPObjectIds.Delivery)
                return true;
            return false;
        }
    }
}
