/*
 * Handles form data events for form type "45": HandleEvent accepts only events from that form
 * type, and the add and load overrides pass the event unchanged to the base ApplicationDataEvent
 * handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    /// <summary>
    /// The same literal "45" is checked in HandleEvent.
    /// </summary>
    [EnableEvent("45")]
    class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive string comparison; a null FormTypeEx gives false.
            return businessObjectInfo.FormTypeEx == "45";
        }
    }
}
