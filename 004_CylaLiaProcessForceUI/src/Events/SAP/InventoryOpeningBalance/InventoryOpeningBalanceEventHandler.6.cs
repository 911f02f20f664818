/*
 * Filters item events to one form type. HandleEvent returns true when FormTypeEx is "1474000005"
 * and false for any other form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                  return itemEvent.FormTypeEx == "1474000005";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
