/*
 * Claims item events only for form type "1474000001": HandleEvent is true when FormTypeEx matches
 * and false otherwise.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    internal class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public InventoryCountingEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "1474000001";
        }
    }
}
