/*
 * Handles item events for SAP forms of type "140". After such a form loads, it runs a
 * DeliveryFormUpdater over it. Any exception from that update is shown on the status bar rather
 * than propagated. HandleEvent limits this handler to that form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler()
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (Exception ex)
            {
                // The error is reported through a message key with the exception text as its
                // single argument, and the load event still completes.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", new object[] { ex.Message });
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                bool isDeliveryForm = ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140";
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This match on the form type mirrors the EnableEvent attribute, so only type "140"
            // forms reach the overrides.
            var isEventHandler = itemEvent.FormTypeEx == "140";
            return isEventHandler;
        }
    }
}
