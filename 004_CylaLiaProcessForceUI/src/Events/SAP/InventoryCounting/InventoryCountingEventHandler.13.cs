/*
 * Accepts an item event only when its form type is "1474000001", so this handler takes just that
 * form's item events.
 */
#pragma warning disable
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingEventHandler :ApplicationItemEvent
    {
        public InventoryCountingEventHandler()
        {

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx=="1474000001";
        }
    }
}
