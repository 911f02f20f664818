/*
 * Accepts data events for form type "1474000001". Any event whose FormTypeEx differs gets false,
 * and no further work is done.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    internal class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.FormTypeEx != "1474000001")
                return false;
            return true;
        }
    }

}
