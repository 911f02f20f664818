/*
 * Returns true for item events only when the event's FormTypeEx is 1474000001; no further handling
 * of the item event is done here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Menu;
using CylaLia.Core.Menu.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    internal class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public InventoryCountingEventHandler() : base() { }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool retValue = itemEvent.FormTypeEx == "1474000001";

            return retValue;
        }
    }
}
