/*
 * Accepts item events only for form type "1474000001". Events from any other form get false.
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
            if (itemEvent.FormTypeEx != "1474000001")
                return false;
            return true;
        }
    }

}
