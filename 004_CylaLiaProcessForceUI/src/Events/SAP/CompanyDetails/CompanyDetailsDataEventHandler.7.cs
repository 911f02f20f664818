/*
 * Handles business-object data events for SAP form type 136; the after-update hook takes no
 * action.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [CylaLia.Core.UI.Attributes.EnableEvent("136")]
    internal class CompanyDetailsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches only when FormTypeEx is exactly the text 136.
            return businessObjectInfo.FormTypeEx == "136";
        }
    }
}
