/*
 * Accepts business-object data events only when they come from the form type also named in
 * EnableEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    [Log]
    internal class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var handleEvent = false;
            // The result is a plain ordinal string equality on FormTypeEx. A null value or any
            // other form type yields false.
            handleEvent = businessObjectInfo.FormTypeEx == "1474000001";
            return handleEvent;
        }
    }
}
