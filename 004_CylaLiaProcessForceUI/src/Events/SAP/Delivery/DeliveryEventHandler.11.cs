/*
 * Handles application item events for forms of type "140": HandleEvent accepts only that form
 * type, and after such a form loads, DeliveryFormUpdater is applied to it. Data selection on these
 * forms passes through a handler that checks for a selector form UID and the form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.FormEvents.Delivery;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;
using SAPbouiCOM;
using System;
using ItemEvent = CylaLia.Core.UI.Events.PItemEvent;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal class DeliveryEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public DeliveryEventHandler()
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref ItemEvent itemEvent)
        {
            try
            {
                // Any exception from the updater is caught and shown on the status bar under the
                // "DORBEFEN_Delivery_FormUpdateError" key with its message, instead of
                // propagating.
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", ex.Message);
                return;
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                if (ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140")
                {
                }
            }
        }

        public override bool HandleEvent(ref ItemEvent itemEvent)
        {
            // Returns true just when the event's extended form type is "140"; any other type gives
            // false.
            return itemEvent.FormTypeEx == "140";
        }
    }
}
