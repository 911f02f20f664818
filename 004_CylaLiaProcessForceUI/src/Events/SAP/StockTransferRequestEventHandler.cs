/*
 * Reacts to item events for one form type: after that form closes, it clears temporary drafts
 * through the manufacturing order handler, then runs the base close handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP
{
    [EnableEvent("1250000940")]
    class StockTransferRequestEventHandler : ApplicationItemEvent
    {
        [ExtremeLogger]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Drafts are cleared before the base handler runs.
            ManufacturingOrderContextMenuEventHandler.DeleteTemporaryDrafts(true);
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }
        [ExtremeLogger]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Filters to events whose FormTypeEx equals this handler's FormType.
            return itemEvent.FormTypeEx == this.FormType;
        }
    }
}
