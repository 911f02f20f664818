/*
 * Handles form data events for form type "45": HandleEvent accepts only that form type, both load
 * hooks pass straight to the base class, and the add-before hook has an empty body.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    /// <summary>
    /// Keep this value in step with the string compared in HandleEvent.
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
            // Plain string equality, so a null or differently cased form type returns false.
            return businessObjectInfo.FormTypeEx == "45";
        }
    }
}
