/*
 * Reacts to data events on forms whose FormTypeEx is "45": HandleEvent filters on that value, the
 * load hooks pass straight to the base class, and the add-before hook does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Constants;
using CylaLia.ProcessForce.Forms;
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
    {
        /// <summary>
        /// Because the base is not called, any base add-before handling is skipped for these forms.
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
        /// This is an exact, case-sensitive string match, so any other value, including null,
        /// returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "45";
        }
    }

}
