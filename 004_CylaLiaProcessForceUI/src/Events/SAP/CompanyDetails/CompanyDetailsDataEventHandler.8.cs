/*
 * Handles data events for form type "136" with an after-update callback that does nothing, so data
 * updates on that form get no extra work here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Utils;
using System.Windows.Forms;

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
            // Matches on the extended form type string, and events from any other form type return
            // false.
            return businessObjectInfo.FormTypeEx == "136";
        }
    }
}
