/*
 * Accepts business-object data events only when FormTypeEx equals "1474000005"; no data callbacks
 * are overridden in this class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.WorkOrderIssue;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")] // Inventory Opening Balance 1474000005 SAP
    internal class InventoryOpeningBalanceDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "1474000005";
        }
    }
}
