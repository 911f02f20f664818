/*
 * Registers data events for inventory opening balance forms; HandleEvent accepts only form type
 * 1474000005, so the base class handles those events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceDataEventHandler : ApplicationDataEvent
    {
        public InventoryOpeningBalanceDataEventHandler() : base()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "1474000005";
        }
    }
}
