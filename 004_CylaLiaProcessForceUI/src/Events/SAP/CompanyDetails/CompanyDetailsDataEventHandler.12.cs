/*
 * Handles data events for form type "136": HandleEvent accepts only business-object events from
 * that form type, and the after-update hook leaves them with no action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Templates;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    class CompanyDetailsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // FormTypeEx is compared as a string, so any other value declines the event.
            return businessObjectInfo.FormTypeEx == "136";
        }
    }
}
