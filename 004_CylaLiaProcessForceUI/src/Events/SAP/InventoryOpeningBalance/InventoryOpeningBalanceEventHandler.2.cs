/*
 * Accepts item events only when they come from a form of type "1474000005".
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    class InventoryOpeningBalanceEventHandler : ApplicationItemEvent
    {
        public InventoryOpeningBalanceEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any other FormTypeEx, including null, gives false.
            return itemEvent.FormTypeEx == "1474000005";
        }
    }
}
