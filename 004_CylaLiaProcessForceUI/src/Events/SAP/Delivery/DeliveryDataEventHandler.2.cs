/*
 * Accepts data events only from form type "140", by returning whether FormTypeEx matches.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal class DeliveryDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result = businessObjectInfo.FormTypeEx == "140";
            return result;
        }
    }
}
