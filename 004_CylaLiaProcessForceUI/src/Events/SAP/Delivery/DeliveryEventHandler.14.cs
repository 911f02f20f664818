/*
 * Updates delivery forms after they load by running a DeliveryFormUpdater on them, and reports any
 * exception from that update as a status-bar error with the exception's message. HandleEvent
 * limits the handler to the delivery form type. The data-selection callback only returns early, so
 * it has no effect.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent(Core.SAPFormTypes.Delivery)]
    internal class
    DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler()
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            //Update delivery form

            try
            {
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, Core.SAPFormTypes.Delivery);
            }
            catch (System.Exception ex)
            {
                // Catching here keeps a failed update from propagating out of the load-after
                // callback and shows it to the user instead.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", ex.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (string.IsNullOrEmpty(DataSelectorHolder.FormUid)  ||( ConnectionHolder.Application.Forms.Item(FormUID).TypeEx != Core.SAPFormTypes.Delivery))
            {
                return;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx== Core.SAPFormTypes.Delivery);
        }
    }
}
