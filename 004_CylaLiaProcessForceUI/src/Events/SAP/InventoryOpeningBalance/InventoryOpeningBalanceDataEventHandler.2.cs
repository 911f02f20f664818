/*
 * Accepts data events only when they come from a form of type "1474000005".
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    class InventoryOpeningBalanceDataEventHandler : ApplicationDataEvent
    {
        public InventoryOpeningBalanceDataEventHandler()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Any other FormTypeEx gives false, and so does null, because string equality with
            // null is false.
            return businessObjectInfo.FormTypeEx == "1474000005";
        }
    }
}
