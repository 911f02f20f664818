/*
 * Handles data events for form type "136": it claims only events whose FormTypeEx is "136", and
 * does nothing after a form-data update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    internal class CompanyDetailsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "136");
        }
    }
}
