/*
 * Handles item events for form type "1474000006" by returning true only when the event's form type
 * matches, and does nothing else.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    internal class InventoryPostingEventHandler : ApplicationItemEvent
    {
        public InventoryPostingEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool bubbleEvent = itemEvent.FormTypeEx == "1474000006";
            return bubbleEvent;
        }
    }
}
