/*
 * Filters business-object data events: HandleEvent accepts an event only when its FormTypeEx
 * equals "1474000001", so data events from other forms are not handled here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.InventoryMenuEvents;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "1474000001";
        }
    }
}
