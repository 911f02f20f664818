/*
 * Reacts to item events for forms of type "140". After such a form loads, it runs a
 * DeliveryFormUpdater against the form and reports any failure on the status bar instead of
 * throwing. HandleEvent decides by form type which events reach these overrides.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;

// ReSharper disable InconsistentNaming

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
                var DeliveryFormUpdater = new DeliveryFormUpdater();
                // The form type is passed in explicitly, so the updater works with the same "140"
                // this handler filters on.
                DeliveryFormUpdater.UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (Exception ex)
            {
                // ex.Message is passed as the only argument of the message identified by this key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", new object[] {ex.Message});
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                var Delivery = ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140";
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any other form type returns false.
            var EventHandled = itemEvent.FormTypeEx == "140";
            return EventHandled;
        }
    }
}
