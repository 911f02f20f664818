/*
 * Reacts to item events for one form type, deleting temporary drafts after that form closes.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;

namespace CylaLia.ProcessForce.UI.Events.SAP
{
    [EnableEvent("1250000940")]
    internal class StockTransferRequestEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ManufacturingOrderContextMenuEventHandler.DeleteTemporaryDrafts(true);
                // This runs after the draft deletion, so an exception from DeleteTemporaryDrafts
                // skips the base close handling.
                base.OnFormCloseAfter(FormUID, ref itemEvent);
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type return false.
            return itemEvent.FormTypeEx == FormType;
        }
    }
}
