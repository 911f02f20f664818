/*
 * Item events return true only for form type "1474000005" and false for any other form; no further
 * work is done.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool retVal = itemEvent.FormTypeEx == "1474000005";

            return retVal;
        }
    }
}
