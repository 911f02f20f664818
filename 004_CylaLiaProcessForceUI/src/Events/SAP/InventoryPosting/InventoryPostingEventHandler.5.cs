/*
 * Answers item events by returning true only when the event's form type is "1474000006" and false
 * otherwise; the event passed by reference is not changed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    internal class InventoryPostingEventHandler : ApplicationItemEvent
    {
        public InventoryPostingEventHandler() : base()
        {
        }

        [Log]
        [CatchAll]
        [LogReturnValue]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool retValue = itemEvent.FormTypeEx == "1474000006";
            return retValue;
        }
    }
}
