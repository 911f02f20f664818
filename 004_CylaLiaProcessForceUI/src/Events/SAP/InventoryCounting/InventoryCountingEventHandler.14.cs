/*
 * HandleEvent accepts an item event only when its FormTypeEx equals "1474000001" exactly. Any
 * other form type, or null, returns false.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.PostSharp.Logging;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    [Log(AttributePriority = 1)]
    internal class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public InventoryCountingEventHandler() : base()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "1474000001";
        }
    }
}
