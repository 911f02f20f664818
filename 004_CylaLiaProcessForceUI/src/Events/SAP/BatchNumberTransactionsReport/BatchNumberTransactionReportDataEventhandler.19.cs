/*
 * Handles data events for forms of type "45", passing load events to the base handler and doing
 * nothing before an add.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
    {
        /// <summary>
        /// Body is empty and skips the base call.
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
            // Exact, case-sensitive match with the type in EnableEvent; any other form type gives
            // false.
            var result = businessObjectInfo.FormTypeEx == "45";
            return result;
        }
    }
}
