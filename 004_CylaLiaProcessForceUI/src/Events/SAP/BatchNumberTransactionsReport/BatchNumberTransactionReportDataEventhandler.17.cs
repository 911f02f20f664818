/*
 * Registers a data-event handler for forms of type "45"; it narrows incoming events to that form
 * type and forwards add and load events to the base class unchanged.
 */
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The string comparison is exact, so a null, differently cased or other form type
            // returns false.
            return businessObjectInfo.FormTypeEx == "45";
        }

        /// <summary>
        /// Each override only calls the base method, so behaviour comes from ApplicationDataEvent.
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
    }
}
