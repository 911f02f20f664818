/*
 * Returns true only for item events whose form type is 1474000005 and false for any other form,
 * without acting on the event.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    class InventoryOpeningBalanceEventHandler : ApplicationItemEvent
    {
        public InventoryOpeningBalanceEventHandler()
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Ordinal comparison: a null or differently cased type returns false.
                return itemEvent.FormTypeEx == "1474000005";
            }
            catch (Exception exc)
            {
                throw;
            }
        }
    }
}
