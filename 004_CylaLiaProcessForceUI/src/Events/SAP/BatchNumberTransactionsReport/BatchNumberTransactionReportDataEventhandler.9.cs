/*
 * Handles form data events for forms of type "45": HandleEvent accepts only that form type, both
 * load hooks defer to the base class, and the add-before hook has an empty body that does not call
 * the base.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    internal class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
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
            // Uses the same literal as the EnableEvent attribute; an exact string match, so any
            // other form type returns false.
            return businessObjectInfo.FormTypeEx == "45";
        }
    }
}
