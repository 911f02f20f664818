/*
 * Filters form-data events down to forms whose type is "45", passes load events on to the base
 * handler, and leaves add-before empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    internal class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
    {
        /// <summary>
        /// The body is empty, so the base add-before handling does not run for these forms.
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

        /// <summary>
        /// Claims an event only when FormTypeEx equals "45", the same value given to EnableEvent;
        /// any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "45";
        }
    }
}
