/*
 * Handles form data events for forms of type "45". HandleEvent picks those forms by their
 * FormTypeEx, both load handlers pass straight through to the base class, and the add-before
 * handler has an empty body.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("45")]
    class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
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
            // This is an exact, case-sensitive string comparison, so any other form type, or a
            // null FormTypeEx, gives false.
            return businessObjectInfo.FormTypeEx == "45";
        }
    }
}
