/*
 * Handles form data events for form type "45". The add and load overrides only pass through to
 * ApplicationDataEvent, and HandleEvent limits the handler to that form type.
 */
using NLog;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
    {
        /// <summary>
        /// Only delegates to the base class, as do both load overrides, so their behaviour is
        /// whatever ApplicationDataEvent defines.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);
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
            // The comparison is exact and case-sensitive, and a null FormTypeEx gives false.
            return businessObjectInfo.FormTypeEx == "45";
        }
    }
}
