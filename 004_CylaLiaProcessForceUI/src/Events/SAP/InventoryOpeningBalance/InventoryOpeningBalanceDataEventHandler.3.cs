/*
 * Accepts data events only for business objects whose form type is 1474000005; for any other form,
 * HandleEvent returns false.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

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
            return businessObjectInfo.FormTypeEx == "1474000005";
        }
    }
}
