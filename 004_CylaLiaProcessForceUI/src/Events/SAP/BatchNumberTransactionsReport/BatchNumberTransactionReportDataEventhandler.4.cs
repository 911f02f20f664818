/*
 * Handles data events for forms whose extended type is "45". The attribute registers the handler
 * for that type and HandleEvent repeats the check on each event. Adding runs no logic, and loading
 * passes straight to the base handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    internal class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
    {
        /// <summary>
        /// Because base is not called, whatever the base class does before an add is skipped for
        /// this form type.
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "45";
    }
}
