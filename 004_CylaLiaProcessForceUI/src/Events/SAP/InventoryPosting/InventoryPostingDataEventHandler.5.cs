/*
 * Answers data events by reporting whether they come from form type "1474000006": it returns true
 * only for that form and false for any other, without acting on the event itself.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    internal class InventoryPostingDataEventHandler : ApplicationDataEvent
    {
        public InventoryPostingDataEventHandler() : base()
        {
        }

        [Log]
        [CatchAll]
        [LogReturnValue]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool retValue = businessObjectInfo.FormTypeEx == "1474000006";
            return retValue;
        }
    }
}
