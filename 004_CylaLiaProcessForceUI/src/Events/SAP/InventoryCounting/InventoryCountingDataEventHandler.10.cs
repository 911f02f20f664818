/*
 * Registers a data event handler for form type 1474000001. Its filter accepts a business object
 * event only when the event's form type matches that value.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.InventoryCounting;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    [ExtremeLog]
    class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler() : base()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The string comparison is exact and case-sensitive, and a null form type yields
            // false.
            return businessObjectInfo.FormTypeEx == "1474000001";
        }
    }
}
