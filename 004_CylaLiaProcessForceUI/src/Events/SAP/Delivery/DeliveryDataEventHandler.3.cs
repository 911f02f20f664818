/*
 * Data event handler restricted to form type 140 by HandleEvent; it overrides no data callbacks.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    class DeliveryDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "140";
        }
    }
}
