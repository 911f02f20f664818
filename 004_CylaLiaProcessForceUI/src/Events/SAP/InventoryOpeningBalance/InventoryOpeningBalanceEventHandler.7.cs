/*
 * Item events are filtered by form type: HandleEvent returns true only when the event's form type
 * is "1474000005" and false otherwise, doing nothing else.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceEventHandler : ApplicationItemEvent
    {
        public InventoryOpeningBalanceEventHandler()
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "1474000005";
        }
    }
}
