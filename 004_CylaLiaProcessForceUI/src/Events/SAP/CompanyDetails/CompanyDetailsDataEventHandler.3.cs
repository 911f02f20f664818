/*
 * Handles data events for forms of type "136". HandleEvent admits only those forms, and the
 * update-after hook passes straight through to the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    internal class CompanyDetailsDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributePriority = 2)]
        public override void OnFormDataUpdateAfter([ReadOnly(true)] ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
        }

        [Log(AttributePriority = 2)]
        public override bool HandleEvent([ReadOnly(true)] ref PBusinessObjectInfo businessObjectInfo)
        {
            // FormTypeEx is compared as a string, so only an exact "136" match lets the event
            // reach this handler.
            return businessObjectInfo.FormTypeEx == "136";
        }
    }
}
