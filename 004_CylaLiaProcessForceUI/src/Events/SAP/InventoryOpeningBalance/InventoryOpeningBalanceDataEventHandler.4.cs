/*
 * Data events are claimed only when they come from form type "1474000005": the handler returns
 * true for that form and false for any other, doing nothing else.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool retValue = businessObjectInfo.FormTypeEx == "1474000005";

            return retValue;
        }
    }
}
