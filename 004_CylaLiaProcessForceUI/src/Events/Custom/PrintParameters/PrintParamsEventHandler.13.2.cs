/*
 * Runs follow-up actions after SAP Business One form events succeed, but only when the active
 * form's TypeEx equals PrintParamsFormEvents.PrintApprovalFormTypeEx. A successful data update
 * outside find mode, or a picker click on one of three listed items, calls OpenPrintListDetails
 * with that form type. A successful delete outside find mode, or any successful load, calls
 * _openPrintRegistrationEditForm. A grid sort done in find mode reads a query value from the
 * form's data table. Each handler calls its base implementation first.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.MessageBoxes;
using CylaLia.ProcessForce.Forms.Production.ReceiptFromProduction;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Production;
using SAPbouiCOM;
using Application = CylaLia.Core.UI.Application;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.ItemDetailData;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal partial class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);

            if (itemEvent.ActionSuccess)
            {
                // The check reads Forms.ActiveForm rather than the FormUID argument, so it acts on
                // whichever form is active when the event arrives.
                if(Application.SBO_Application.Forms.ActiveForm.TypeEx == PrintParamsFormEvents.PrintApprovalFormTypeEx
                   && Application.SBO_Application.Forms.ActiveForm.Mode != BoFormMode.fm_FIND_MODE)
                OpenPrintListDetails(Application.SBO_Application.Forms.ActiveForm.TypeEx);
            }

        }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
            if (itemEvent.ActionSuccess)
            {
                if (Application.SBO_Application.Forms.ActiveForm.TypeEx == PrintParamsFormEvents.PrintApprovalFormTypeEx
                    && Application.SBO_Application.Forms.ActiveForm.Mode != BoFormMode.fm_FIND_MODE)
                    _openPrintRegistrationEditForm();
            }
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
            if (itemEvent.ActionSuccess)
            {
                // Unlike update and delete, load has no find-mode check, so it also runs for a
                // load in find mode.
                if (Application.SBO_Application.Forms.ActiveForm.TypeEx == PrintParamsFormEvents.PrintApprovalFormTypeEx)
                    _openPrintRegistrationEditForm();
            }
          
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);

            if (itemEvent.ActionSuccess)
            {
                // Clicks on any other picker item are ignored, even on the matching form type.
                if ((itemEvent.ItemUID == PrintParamsFormEvents.PrintParameters_OpenPrintList
                       || itemEvent.ItemUID == PrintParamsFormEvents.PrintParameters_OpenCancelationList
                       || itemEvent.ItemUID == PrintParamsFormEvents.PrintParameters_OpenPrintListFromScrapRegistration)
                    && Application.SBO_Application.Forms.ActiveForm.TypeEx == PrintParamsFormEvents.PrintApprovalFormTypeEx)
                    OpenPrintListDetails(Application.SBO_Application.Forms.ActiveForm.TypeEx);
            }
        }
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortAfter(FormUID, ref itemEvent);

            if (itemEvent.ActionSuccess 
                && Application.SBO_Application.Forms.ActiveForm.TypeEx == PrintParamsFormEvents.PrintApprovalFormTypeEx
                && Application.SBO_Application.Forms.ActiveForm.Mode == BoFormMode.fm_FIND_MODE)
            {
                var cfl = Application.SBO_Application.Forms.ActiveForm;
                
                // Looks up the data table by its "FirstValue" id on the active form.
                var FirstValue = cfl.DataSources.DataTables.Item("FirstValue");
                // Rows.Offset is the data table's current row, so this reads that row's "Qry"
                // column.
                var cflSqlCommand = FirstValue.GetValue("Qry", FirstValue.Rows.Offset);
            }
        }
    }
}
