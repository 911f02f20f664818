/*
 * Accepts item events only from forms whose FormTypeEx is "1474000001". HandleEvent returns false
 * for every other form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingEventHandler : ApplicationItemEvent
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
