/*
 * Accepts data events for a business object only when they come from the form type "143".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceiptPo
{
    [EnableEvent("143")]
    internal class GoodsReceiptPoDataEventHandler : ApplicationDataEvent
    {
        public GoodsReceiptPoDataEventHandler() : base()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "143";
        }
    }
}
