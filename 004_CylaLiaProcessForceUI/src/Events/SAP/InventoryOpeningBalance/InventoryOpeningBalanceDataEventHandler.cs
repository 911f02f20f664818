/*
 * Returns true only for business object data events whose form type is 1474000005 and false for
 * any other form, doing no other work on the event.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    class InventoryOpeningBalanceDataEventHandler : ApplicationDataEvent
    {
        public InventoryOpeningBalanceDataEventHandler()
        {
            
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // String equality is ordinal and case-sensitive, so a null form type gives false.
                return businessObjectInfo.FormTypeEx == "1474000005";
            }
            catch (Exception exc)
            {
                throw;
            }
        }
    }
}
