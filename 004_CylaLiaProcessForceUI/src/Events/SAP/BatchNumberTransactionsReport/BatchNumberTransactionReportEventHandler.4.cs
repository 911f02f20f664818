/*
 * Handles item events for SAP Business One form type 45, which HandleEvent selects. It reads a
 * static flag set by the selection-criteria handler to hide an item while the form loads. When a
 * link in matrix "3", column "2", is pressed, it uses the row's item code and system number to
 * find a batch record and open that record's master-data form instead of running the default link
 * action.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Lookups;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    [LogTrace(Mode = TraceLogModes.OneAttributePerInstrumentedElement, ReportExceptions = true, ReportEntry = false, IncludeCallerMemberName = true, Options = LogOptions.IgnoreForeachCollections, PublishActivityId = true, IncludeParameters = true)]
    class BatchNumberTransactionReportEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (BatchNumberTransactionReportSelectionCryteriaEventHandler.DisableBack)
                {
                    // The flag is cleared before hiding item "8", so only the next load of this
                    // form is affected.
                    BatchNumberTransactionReportSelectionCryteriaEventHandler.DisableBack = false;                                    
                    itemEvent.CurrentForm.Items.Item("8").Visible = false;

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
                {
                    Form form = itemEvent.CurrentForm;
                    Matrix mtx = form.Items.Item("3").Specific as Matrix;
                    // Both values are read from the clicked row and trimmed so that padding does
                    // not break the lookup.
                    string ItemCode = (mtx.Columns.Item("1").Cells.Item(itemEvent.Row).Specific as EditText).Value.Trim();
                    string sysNumber = (mtx.Columns.Item("10000052").Cells.Item(itemEvent.Row).Specific as EditText).Value.Trim();
                    // The lookup passes the item code and system number to QueryManager, matched
                    // against U_ItemCode and U_SysNumber, and expects the Code value back from the
                    // @DORBEFEN_OABT table.
                    string batchCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OABT", "Code", new[] { "U_ItemCode", "U_SysNumber" }, ItemCode, sysNumber);
                    // If no batch Code is found, the event is left alone and the default link
                    // behaviour runs.
                    if (!string.IsNullOrEmpty(batchCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_85", batchCode, API.Core.ObjectTypes.otBatch, false);
                        // Stopping the bubble keeps SAP from also opening its own linked form.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 45;
        }
    }
}
