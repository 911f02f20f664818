/*
 * Data-event handler for SAP form type "45" that adds no behaviour of its own: the load hooks only
 * forward to the base class, and the add hook is empty and does not call the base.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    // ReSharper disable once ClassNeverInstantiated.Global
    [EnableEvent("45")]
    class BatchNumberTransactionReportDataEventhandler: ApplicationDataEvent
    {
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
            // Compares the string form type, so only form "45" is routed to this handler.
            return businessObjectInfo.FormTypeEx == "45";
        }
    }
}
