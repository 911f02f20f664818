/*
 * Registers an item event handler for form type 1474000001 that accepts only item events whose
 * form type is exactly that value.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.InventoryCounting;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    [ExtremeLog]
    class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public InventoryCountingEventHandler() : base()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The comparison is case-sensitive, and a null form type returns false, so that event
            // is not handled.
            return itemEvent.FormTypeEx == "1474000001";
        }
    }
}
