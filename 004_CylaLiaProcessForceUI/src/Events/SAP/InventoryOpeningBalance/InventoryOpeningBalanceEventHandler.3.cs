/*
 * Accepts item events only from forms of type 1474000005; HandleEvent returns false for every
 * other form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    class InventoryOpeningBalanceEventHandler : ApplicationItemEvent
    {
        public InventoryOpeningBalanceEventHandler() { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "1474000005";
        }
    }
}
