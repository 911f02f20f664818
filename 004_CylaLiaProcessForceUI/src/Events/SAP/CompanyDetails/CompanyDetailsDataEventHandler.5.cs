/*
 * Handles form data events for form type "136". HandleEvent filters on that type, and the
 * update-after hook only runs the base handling.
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
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other extended form type are rejected here.
            return businessObjectInfo.FormTypeEx == "136";
        }
    }
}
