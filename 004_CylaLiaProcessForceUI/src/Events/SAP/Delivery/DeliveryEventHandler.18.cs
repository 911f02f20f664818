/*
 * Handles events on forms of type 140. After such a form loads, it runs the delivery form updater
 * on that form, and any exception is shown on the status bar instead of propagating.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    using CylaLia.Core.UI.Attributes;
    using System;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Connection;

    [EnableEvent("140")]
    class DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler() : base() { }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (Exception e)
            {
                // The status bar call gets a fixed identifier plus the exception's own message.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", e.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {

            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                var isDeliveryForm = ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140";
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only form type exactly 140 is claimed. Every other form returns false.
            var catched = itemEvent.FormTypeEx == "140";
            return catched;
        }
    }
}
