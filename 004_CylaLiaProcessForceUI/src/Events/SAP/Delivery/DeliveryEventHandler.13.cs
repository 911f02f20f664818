/*
 * Handles item events for forms whose type is "140". After such a form loads, it runs
 * DeliveryFormUpdater over it and reports any failure on the status bar instead of throwing.
 * HandleEvent limits the handler to that form type. The data-selection callback acts only when
 * DataSelectorHolder has a form UID set.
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
        public DeliveryEventHandler()
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // A fresh updater is built on each load and given the same type code as the
                    // filter.
                    new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");

                }
                catch (System.Exception exception)
                {
                    // The catch keeps an updater failure from escaping the load event; the user
                    // sees the message keyed by this resource name, with the exception text.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", exception.Message);
                }
            }
            finally
            {
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // With a null or empty holder UID the method does nothing.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUID);
                    var isDeliveryForm = form.TypeEx == "140";
                }
            }
            catch (System.Exception)
            {
                // A bare rethrow keeps the original stack trace.
                throw;
            }
            finally
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // True only for type "140"; every other form type makes this return false.
                return (itemEvent.FormTypeEx == "140");

            }
            finally
            {
            }
        }
    }
}
