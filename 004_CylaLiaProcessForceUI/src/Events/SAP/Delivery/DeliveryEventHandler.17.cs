/*
 * Handles Delivery form events in SAP Business One. After a Delivery form loads, it runs
 * DeliveryFormUpdater on that form. Any exception from the update is caught and shown on the
 * status bar rather than escaping the event.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.ProcessForce.UI.Forms.SAP.Delivery;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent(FormTypes.Delivery)]
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler()
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                DeliveryFormUpdater deliveryFormUpdater = new DeliveryFormUpdater();
                deliveryFormUpdater.UpdateForm(itemEvent.CurrentForm, FormTypes.Delivery);
            }
            catch (Exception ex)
            {
                // The form stays as loaded; only the exception message is passed with the message
                // key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", ex.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUID);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to events whose FormTypeEx equals FormTypes.Delivery.
            return itemEvent.FormTypeEx == FormTypes.Delivery;
        }
    }
}
