/*
 * Handles business-object data events for form type "136": HandleEvent admits only events from
 * that form, and the after-update hook is an empty override that takes no action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    class CompanyDetailsDataEventHandler : ApplicationDataEvent
    {
        [LogAspect(Category = "UI.Events.SAP")]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogAspect(Category = "UI.Events.SAP")]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is an exact string comparison on FormTypeEx, so events from any other
            // extended form type are passed over.
            return businessObjectInfo.FormTypeEx == "136";
        }
    }
}
