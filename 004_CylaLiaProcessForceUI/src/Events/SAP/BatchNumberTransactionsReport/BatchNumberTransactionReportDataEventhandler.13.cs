/*
 * Registers a handler that claims data events only for form type "45" and passes its add and load
 * events unchanged to the base class, with PostSharp logging each call.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    /// <summary>
    /// Keep this value in step with the form type compared in HandleEvent.
    /// </summary>
    [EnableEvent("45")]
    class BatchNumberTransactionReportDataEventhandler:ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);
        }

        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Comparison is exact and case-sensitive, so a null or padded form type returns false.
            return businessObjectInfo.FormTypeEx == "45";
        }
    }
}
