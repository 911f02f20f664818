/*
 * HandleEvent claims a business-object data event only when its FormTypeEx equals "1474000001".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using CylaLia.PostSharp.Logging;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    [Log(AttributePriority = 1)]
    internal class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler() : base()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match is required, and a null FormTypeEx gives false.
            return businessObjectInfo.FormTypeEx == "1474000001";
        }
    }
}
