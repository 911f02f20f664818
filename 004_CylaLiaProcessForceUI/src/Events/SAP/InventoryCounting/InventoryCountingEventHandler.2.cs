/*
 * Accepts item events only when their FormTypeEx equals the form type named in EnableEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    [Log]
    internal class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public InventoryCountingEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var handleEvent = false;
            // This is an exact string comparison, so differences in case or whitespace, or a null,
            // do not match.
            handleEvent = itemEvent.FormTypeEx == "1474000001";
            return handleEvent;
        }
    }
}
