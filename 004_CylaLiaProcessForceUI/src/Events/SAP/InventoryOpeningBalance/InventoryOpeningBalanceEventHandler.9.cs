/*
 * Registers item events for inventory opening balance forms; HandleEvent accepts only form type
 * 1474000005, and the base class behaviour applies to them.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Utilities;
using CylaLia.ProcessForce.Shared.Constants;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceEventHandler : ApplicationItemEvent
    {
        public InventoryOpeningBalanceEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "1474000005";
        }
    }
}
