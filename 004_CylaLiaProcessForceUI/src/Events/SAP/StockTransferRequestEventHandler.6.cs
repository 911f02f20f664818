/*
 * Reacts to item events for one form type, and after that form closes it deletes temporary drafts
 * through the manufacturing order handler before running the base close logic.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;

namespace CylaLia.ProcessForce.UI.Events.SAP
{
    [EnableEvent("1250000940")]
    class StockTransferRequestEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Drafts are removed before the base close handling runs.
            ManufacturingOrderContextMenuEventHandler.DeleteTemporaryDrafts(true);
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are declined.
            return itemEvent.FormTypeEx == FormType;
        }
    }
}
