/*
 * Runs DeliveryFormUpdater on a form of type 140 once it has loaded, and reports any failure of
 * that update on the status bar. HandleEvent limits the handler to events whose form type is 140.
 * OnDataSelectionAfter reads the selected form's type only when DataSelectorHolder holds a form
 * UID.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form type is passed along with the form, so the updater receives both.
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (System.Exception ex)
            {
                // Shows the exception text under this message key instead of letting the error
                // leave the load event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", ex.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                bool isTable = ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140";
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for form type 140, and false for every other form.
            bool isTable = itemEvent.FormTypeEx == "140";
            return isTable;
        }
    }
}
