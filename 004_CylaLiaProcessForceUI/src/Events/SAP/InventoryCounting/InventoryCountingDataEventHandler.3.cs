/*
 * Claims business-object data events only for form type "1474000001", returning true for that form
 * type and false for any other, without acting on the event.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [LogException]
    [CylaLia.Core.UI.Attributes.EnableEvent("1474000001")]
    class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler() { }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool isHandled = businessObjectInfo.FormTypeEx == "1474000001";

            return isHandled;
        }
    }
}
