/*
 * Item-independent data events are accepted only for form type "1474000005": HandleEvent returns
 * true for that form and false for any other, with no further processing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceDataEventHandler : ApplicationDataEvent
    {
        public InventoryOpeningBalanceDataEventHandler()
        {
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "1474000005";
        }
    }
}
