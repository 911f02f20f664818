/*
 * Handles data events for form type "45": HandleEvent filters on that type, the load overrides
 * defer to the base ApplicationDataEvent, and add-before does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    internal class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
    {
        /// <summary>
        /// Unlike the load overrides, this body skips the base call.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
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
            // An ordinal, case-sensitive comparison, so any other form type returns false.
            return businessObjectInfo.FormTypeEx == "45";
        }
    }
}
