/*
 * Handles form data events for form type "45": it claims only events from that form type, does
 * nothing before an add, and passes load events straight to the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]

    class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
    {

        /// <summary>
        /// The empty body means the base class's add-before handling is not run for this form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        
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
            // The comparison is exact and case-sensitive, so a null or differently spelled form
            // type is not handled.
            return businessObjectInfo.FormTypeEx=="45";
        }
    }
}
