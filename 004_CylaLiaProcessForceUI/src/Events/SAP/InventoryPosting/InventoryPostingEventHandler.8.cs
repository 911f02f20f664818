/*
 * Accepts item events only from forms of type 1474000006: HandleEvent returns true when the
 * event's form type matches and false otherwise.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    [ExtremeLogging]
    internal class InventoryPostingEventHandler : ApplicationItemEvent
    {
        public InventoryPostingEventHandler()
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "1474000006";
        }
    }
}
