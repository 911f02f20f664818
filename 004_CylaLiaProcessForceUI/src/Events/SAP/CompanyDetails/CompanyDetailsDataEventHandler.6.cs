/*
 * Handles data events for form type "136"; the after-update hook is empty, so matched events lead
 * to no action here.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Tools.AppEngine;

    [EnableEvent("136")]
    internal class CompanyDetailsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
         
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches on the extended form type string, so any other form type is declined.
            return businessObjectInfo.FormTypeEx == "136";
        }
    }
}
