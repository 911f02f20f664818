/*
 * Handles form data events only for form type "45"; the add and load overrides just call the base
 * handler and add nothing of their own.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UIC.Form;
using CylaLia.ProcessForce.UI.Interfaces;
using CylaLia.ProcessForce.UI.Menus;
using CylaLia.ProcessForce.UI.ReportManagers;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    /// <summary>
    /// Keep this value in step with the form type compared in HandleEvent.
    /// </summary>
    [EnableEvent("45")]
    internal class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
    {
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
            // String equality here is exact and case-sensitive, so a null or differently written
            // form type returns false.
            return businessObjectInfo.FormTypeEx == "45";
        }
    }
}
