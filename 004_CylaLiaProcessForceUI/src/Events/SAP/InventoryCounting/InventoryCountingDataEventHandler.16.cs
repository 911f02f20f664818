/*
 * Accepts business-object data events only when FormTypeEx equals "1474000001"; this class
 * overrides no data callbacks of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.WorkOrderIssue;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")] // Inventory Counting 1474000001 SAP
    internal class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "1474000001";
        }
    }
}
