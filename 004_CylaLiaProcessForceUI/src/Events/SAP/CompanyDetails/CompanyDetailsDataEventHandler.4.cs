/*
 * Registers a data-event handler for the company-details business object, but neither override
 * acts on the event: the after-update hook has an empty body and HandleEvent passes every event
 * on.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.SystemFields;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database.Relations;
using CylaLia.ProcessForce.Localization;
using CylaLia.ProcessForce.UI.Events.Helpers;


namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent(BusinessObjects.CompanyDetails)]
    class CompanyDetailsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // HandleEvent returns true in every case, so events of any form type continue to be
            // processed.
            bool BubbleEvent = true;
            if (businessObjectInfo.FormTypeEx == BusinessObjects.CompanyDetails)
            {
            }
            return BubbleEvent;
        } 
    }
}
