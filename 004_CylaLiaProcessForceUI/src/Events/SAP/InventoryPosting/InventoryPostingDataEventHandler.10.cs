/*
 * Accepts business-object data events only when FormTypeEx equals "1474000006"; this class
 * overrides no data callbacks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.WorkOrderIssue;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")] // Inventory Posting 1474000006 SAP
    internal class InventoryPostingDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "1474000006";
        }
    }
}
