/*
 * Reacts to form data events only for forms whose extended type is "45". The attribute registers
 * the handler for that type, and HandleEvent filters on the same value. The load-before and
 * load-after hooks pass straight through to the base ApplicationDataEvent behaviour.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.AttributeInfo;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Attributes;
using CylaLia.Core.UI.Forms.Controls;
using CylaLia.Core.UI.Forms.Controls.FormItems;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.ProcessFormsModels;
using CylaLia.Core.DataBinding;

using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.BOHelpers.Extensions;
using CylaLia.ProcessForce.BusinessLogic.ProcessOrders;
using CylaLia.BaseLayer.Model;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Forms.Dialogs;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    /// <summary>
    /// This value and the one compared in HandleEvent must stay equal. Otherwise the handler would
    /// register for one form type but accept events for another.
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
            // String equality here is ordinal, so a null FormTypeEx gives false instead of
            // throwing.
            return businessObjectInfo.FormTypeEx == "45";

        }
    }
}
