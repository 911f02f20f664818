/*
 * Handles application data events for form type "143", accepting an event only when its extended
 * form type also equals "143".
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
            // This literal repeats the EnableEvent value, so changing either one without the other
            // makes the handler reject its events.
            return businessObjectInfo.FormTypeEx == "143";
        }
    }
}
