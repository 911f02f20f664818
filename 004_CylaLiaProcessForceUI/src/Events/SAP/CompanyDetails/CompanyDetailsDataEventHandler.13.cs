/*
 * Handles data events for form type 136: HandleEvent accepts only events whose FormTypeEx is
 * exactly that string, and the after-update hook is empty, so matching updates trigger nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    class CompanyDetailsDataEventHandler : ApplicationDataEvent
    {
        [LoggingAdvice]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LoggingAdvice]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "136";
        }
    }
}
