/*
 * On load of form type 140, runs DeliveryFormUpdater against the form. Any exception is reported
 * in the status bar under DORBEFEN_Delivery_FormUpdateError instead of propagating.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    class DeliveryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                DeliveryFormUpdater updater = new DeliveryFormUpdater();
                updater.UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (Exception ex)
            {
                // ex.Message is passed alongside the message key, so the status-bar text carries
                // the underlying cause.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", ex.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid))
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUID);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "140";
        }
    }
}
