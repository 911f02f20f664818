/*
 * Gives the manufacturing order context menu two actions: one lists operations that are ready for
 * receipt, and one drafts an operation time recording. OpenOperationsReceiptSelector fills the
 * static settings of DataSelectorForm with a SQL query, captions and column visibility, then opens
 * the selector for the calling form. CreateTimeReocrding reads the order from the open form and
 * turns each qualifying routing resource row into queue, setup, run and stock time lines. It then
 * numbers the new document and loads it into a freshly opened recording form. EscapeSqlText keeps
 * translated labels from breaking the quoted literals in the selector query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrders;
using CylaLia.Core.DI.Queries;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderSchema;
using CylaLia.ProcessForce.UI.Menu;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.ProcessForceConnection;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.ProductionOrders;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Fills the IN list of the query from docentrys, so only operations on those orders
        /// appear. Every selector setting is a static property of DataSelectorForm and is assigned
        /// here before the OpenForm call at the end.
        /// </summary>
        private void OpenOperationsReceiptSelector(IEnumerable<int> docentrys, PMenuEvent itemevent)
        {
            DataSelectorForm.MultipleSelection = true;
            // Lists operations not yet finished on the given orders that have at least one
            // coproduct or scrap line with manual issue type. The last column reports {7}
            // when result minus actual quantity is zero or less, otherwise whether any receipt
            // line exists for that operation's coproducts or scrap. The status column uses {4}
            // for any status other than ST, NS or HO.
            string query = @"select t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",

case t0.""U_Status""
when 'ST' then '{1}'
when 'NS' then '{2}'
when 'HO' then '{3}'
else '{4}' end
,t0.""U_OprSequence"" ,
case 
 
when (sum(isnull(t4.""U_Result"",0))+sum(isnull(t5.""U_Result"",0))  )-(sum(isnull(t4.""U_ActualQty"",0))+sum(isnull(t5.""U_ActualQty"",0)))<=0 then '{7}' else 
case 
sum(case isnull(t7.""DocEntry"",0)  when 0 then 0 else 1 end)  + sum(case isnull(t6.""DocEntry"",0)  when 0 then 0 else 1 end) when 0 then '{5}'else '{6}' end
end 
from ""@DORBEFEN_MOR12"" T0 
inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry""
inner join ""@DORBEFEN_OOPR"" t2 on t0.""U_OprCode""=t2.""U_OprCode""
inner join ""@DORBEFEN_MOR14"" t3 on t0.""DocEntry""=t3.""DocEntry"" and t0.""U_OprCode""=t3.""U_OprCode"" and t3.""U_Direction""='O' and t0.""U_RtgOprCode""=t3.""U_RtgOprCode""

left outer join ""@DORBEFEN_MOR1"" t4 on t0.""DocEntry""=t4.""DocEntry"" and t3.""U_ItemType""='CP' and t3.""U_BaseLine""=t4.""U_LineNum"" and t3.""U_ItemCode""=t4.""U_ItemCode""
left outer join ""@DORBEFEN_MOR4"" t5 on t0.""DocEntry""=t5.""DocEntry"" and t3.""U_ItemType""='SC' and t3.""U_BaseLine""=t5.""U_LineNum"" and t3.""U_ItemCode""=t5.""U_ItemCode""
left outer join ""@DORBEFEN_PRE1"" t6 on t6.""U_BaseEntry""=t0.""DocEntry"" and t6.""U_BaseLineNo"" =t4.""U_LineNum"" and t6.""U_BaseRef"" ='CP' and  t4.""U_ItemCode""=t6.""U_ItemCode""
left outer join ""@DORBEFEN_PRE1"" t7 on t7.""U_BaseEntry""=t0.""DocEntry"" and t7.""U_BaseLineNo"" =t5.""U_LineNum"" and t7.""U_BaseRef"" ='SC' and t5.""U_ItemCode""=t7.""U_ItemCode""
where t0.""U_Status""<>'FI' and (t4.""U_IssueType""='M' or t5.""U_IssueType""='M' )   and t0.""DocEntry"" in ({0})
group by t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",t0.""U_Status"",t0.""U_OprSequence""  ";
            // The query uses ISNULL(x, 0) for null defaults. MySQL's ISNULL takes one argument, so
            // the two-argument IFNULL is used there. The replacement is plain text and changes
            // every occurrence in the query.
            if (ConnectionHolder.DbType == DatabaseType.MySQL)
                query = query.Replace("isnull", "ifnull");
            // This is the same calling-form UID that is passed to OpenForm below.
            DataSelectorForm.FormUid = itemevent.CurrentForm.UniqueID;
            // Placeholder {0} takes the generated IN list of order entries; {1} to {7} take the
            // translated texts, quoted by EscapeSqlText because they are pasted inside
            // single-quoted SQL literals.
            DataSelectorForm.DataTable = String.Format(query
                , API.Tools.SqlQueryManager.GenerateSqlInStatment(docentrys)
                , EscapeSqlText(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"))
                , EscapeSqlText(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"))
                , EscapeSqlText(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"))
                , EscapeSqlText(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"))
                , EscapeSqlText(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatNP"))
                , EscapeSqlText(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatP"))
                , EscapeSqlText(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatC")));
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OperationsTitle");
            DataSelectorForm.InfoMessage = String.Empty;
            // There are eight captions, one for each selected column in query order: document
            // number, DocEntry, line number, operation code, operation name, status text, sequence
            // and receipt state. DocEntry and U_LineNum are left untranslated because they are
            // hidden.
            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum"), "DocEntry", "U_LineNum", Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprCode"), Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprName"), Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Status"), Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Squence"), Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprStatus") };
            // Parallel to GridCaptions. Index 1 (DocEntry) and index 2 (U_LineNum) are hidden, so
            // each row still carries the order entry and line that identify the operation.
            DataSelectorForm.GridVisibles = new bool[] { true, false, false, true, true, true, true, true };
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.AutoCallWhenOneResult = false;

            // Opens the selector for the calling form, passing its UID and TypeEx together with
            // the DORBEFEN_ReceiptOperations identifier.
            DataSelectorForm.OpenForm(itemevent.CurrentForm.UniqueID, itemevent.CurrentForm.TypeEx, "DORBEFEN_ReceiptOperations");
        }

        /// <summary>
        /// Doubles each single quote so a translated text stays inside its single-quoted SQL
        /// literal. For example, Don't becomes Don''t. A null input is returned as null, and
        /// String.Format renders a null argument as empty text.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds a new operation time recording from the manufacturing order shown on frm and
        /// displays it in the recording form. The document is only loaded into that form here;
        /// nothing in this method adds it to the database.
        /// </summary>
        private void CreateTimeReocrding(SAPbouiCOM.Form frm)
        {
            // Creates an empty manufacturing order object through the factory, then fills it with
            // the values currently shown on the form.
            API.Documents.ManufacturingOrder.IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder);
            mor.LoadFromForm(frm);
            // The run-time block reads ReceiptedQuantity on each resource row, so this call must
            // come before the loop. It takes mor by ref.
            ScheduleManager.FillReceiptedQtyOnMor(ref mor);
            API.Documents.OperationTimeRecording.IOperationTimeRecording tr = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording);
            // Only filled rows qualify, and they must have automatic issue type, a resource type
            // other than tools, and be active. Each qualifying row adds between zero and four
            // lines: one for each of queue, setup, run and stock whose total time is positive.
            foreach (var row in mor.RoutingOperationResources.Where(p=>p.IsRowFilled()&&p.U_IssueType==API.Enumerators.IssueType.Auto && p.U_RscType!=API.Enumerators.ResourceType.Tools && p.U_Active == API.Enumerators.YesNoType.Yes))
            {
                // Working hours equal the effort multiplied by the number of resources. For
                // example, a 30-minute queue with 2 resources gives 1 hour.
                if (row.U_QueueTotal > TimeSpan.Zero)
                {
                    tr.Lines.U_BaseDocNum = mor.DocNum.ToString();
                    tr.Lines.U_BaseEntry = mor.DocEntry;
                    tr.Lines.U_BaseLineNum = row.U_LineNum;
                    tr.Lines.U_OprCode = row.U_OprCode;
                    tr.Lines.U_RscCode = row.U_RscCode;
                    tr.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Queue;
                    tr.Lines.U_StartDate = row.U_QueueStartDate;
                    tr.Lines.U_EndDate = row.U_QueueEndDate;
                    tr.Lines.U_StartTime = row.U_QueueStartTime;
                    tr.Lines.U_FixedCost = row.U_QFixedCost;
                    tr.Lines.U_VariableCost = row.U_QVariableCost;
                    tr.Lines.U_EndTime = row.U_QueueEndTime;
                    tr.Lines.U_NrOfResources = row.U_NrOfResources;
                    tr.Lines.U_Effort = row.U_QueueTotal;
                    tr.Lines.U_WorkingHours = TimeSpan.FromSeconds(row.U_QueueTotal.TotalSeconds * row.U_NrOfResources);
                    tr.Lines.U_RelatedType = "-1";
                    // Each block assigns all line fields on tr.Lines and then calls Add. Every one
                    // of the four blocks follows this same order.
                    tr.Lines.Add();
                }
                // Setup works like queue but uses the setup dates, times and the S cost fields.
                if (row.U_SetupTotal > TimeSpan.Zero)
                {
                    tr.Lines.U_BaseDocNum = mor.DocNum.ToString();
                    tr.Lines.U_BaseEntry = mor.DocEntry;
                    tr.Lines.U_BaseLineNum = row.U_LineNum;
                    tr.Lines.U_OprCode = row.U_OprCode;
                    tr.Lines.U_RscCode = row.U_RscCode;
                    tr.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Setup;
                    tr.Lines.U_StartDate = row.U_SetupStartDate;
                    tr.Lines.U_EndDate = row.U_SetupEndDate;
                    tr.Lines.U_StartTime = row.U_SetupStartTime;
                    tr.Lines.U_EndTime = row.U_SetupEndTime;
                    tr.Lines.U_NrOfResources = row.U_NrOfResources;
                    tr.Lines.U_Effort = row.U_SetupTotal;
                    tr.Lines.U_FixedCost = row.U_SFixedCost;
                    tr.Lines.U_VariableCost = row.U_SVariableCost;
                    tr.Lines.U_WorkingHours = TimeSpan.FromSeconds(row.U_SetupTotal.TotalSeconds * row.U_NrOfResources);
                    tr.Lines.U_RelatedType = "-1";
                    tr.Lines.Add();
                }
                // A run line is written only while the receipted quantity does not exceed the
                // planned U_Qty. When the two are equal, the remaining quantity is 0, and a line
                // is still added with quantity 0 and the time computed for 0.
                if (row.U_RunTotal > TimeSpan.Zero && row.ReceiptedQuantity <= row.U_Qty)
                {
                    tr.Lines.U_BaseDocNum = mor.DocNum.ToString();
                    tr.Lines.U_BaseEntry = mor.DocEntry;
                    tr.Lines.U_BaseLineNum = row.U_LineNum;
                    tr.Lines.U_OprCode = row.U_OprCode;
                    tr.Lines.U_RscCode = row.U_RscCode;
                    tr.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Run;
                    tr.Lines.U_StartDate = row.U_RunStartDate;
                    tr.Lines.U_EndDate = row.U_RunEndDate;
                    tr.Lines.U_StartTime = row.U_RunStartTime;
                    tr.Lines.U_EndTime = row.U_RunEndTime;
                    tr.Lines.U_NrOfResources = row.U_NrOfResources;
                    tr.Lines.U_FixedCost = row.U_RFixedCost;
                    tr.Lines.U_VariableCost = row.U_RVariableCost;
                    // With nothing receipted yet, the whole planned run time and the whole planned
                    // quantity are recorded.
                    if (row.ReceiptedQuantity == 0)
                    {
                        tr.Lines.U_Effort = row.U_RunTotal;
                        tr.Lines.U_WorkingHours = TimeSpan.FromSeconds(row.U_RunTotal.TotalSeconds * row.U_NrOfResources);
                        tr.Lines.U_ReceiptedQty = row.U_Qty;

                    }
                    else
                    {
                        // Only the remaining quantity is timed. For example, with U_Qty 10 and 4
                        // receipted, CalculateResourceRunTime(6) supplies the effort and
                        // U_ReceiptedQty becomes 6.
                        var time = row.CalculateResourceRunTime(row.U_Qty - row.ReceiptedQuantity);
                        // A negative calculated time is clamped to zero.
                        if (time < TimeSpan.Zero)
                            time = TimeSpan.Zero;
                        tr.Lines.U_Effort = time;
                        tr.Lines.U_WorkingHours = TimeSpan.FromSeconds(time.TotalSeconds * row.U_NrOfResources);
                        tr.Lines.U_ReceiptedQty = row.U_Qty - row.ReceiptedQuantity;
                    }
                    tr.Lines.U_RelatedType = "-1";
                    tr.Lines.Add();
                }
                    
                // The stock line uses the stock dates and times and the L cost fields.
                if (row.U_StockTotal > TimeSpan.Zero)
                {
                    tr.Lines.U_BaseDocNum = mor.DocNum.ToString();
                    tr.Lines.U_BaseEntry = mor.DocEntry;
                    tr.Lines.U_BaseLineNum = row.U_LineNum;
                    tr.Lines.U_OprCode = row.U_OprCode;
                    tr.Lines.U_RscCode = row.U_RscCode;
                    tr.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Stock;
                    tr.Lines.U_StartDate = row.U_StockStartDate;
                    tr.Lines.U_EndDate = row.U_StockEndDate;
                    tr.Lines.U_StartTime = row.U_StockStartTime;
                    tr.Lines.U_EndTime = row.U_StockEndTime;
                    tr.Lines.U_FixedCost = row.U_LFixedCost;
                    tr.Lines.U_VariableCost = row.U_LVariableCost;
                    tr.Lines.U_Effort = row.U_StockTotal;
                    tr.Lines.U_NrOfResources = row.U_NrOfResources;
                    tr.Lines.U_WorkingHours = TimeSpan.FromSeconds(row.U_StockTotal.TotalSeconds * row.U_NrOfResources);
                    tr.Lines.U_RelatedType = "-1";
                    tr.Lines.Add();
                }
            }
            // Runs once after every line has been added, before numbering and display.
            tr.UpdateJournalReferences();
            // Takes the default series from the recording form and asks for its next number.
            // DocNum is set only when that number is positive; otherwise it keeps the value it
            // already had.
            tr.Series= OperationTimeRecordingsForm.GetDefaultSeries();
            var series = Query.Queries.GetDefaultSeriesNextNumber("", tr.Series,"DORBEFEN_OperTimeRec");
            if (series > 0)
                tr.DocNum = series;
            // Opens a new form through the dispatcher key DORBEFEN_86 as the target for the built
            // document.
            var trFORM = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            
                try
                {
                    // Freezing the form keeps it from redrawing while LoadToForm writes the header
                    // and every line.
                    trFORM.Freeze(true);
                    tr.LoadToForm(trFORM);
                }
                finally
                {
                    // Runs in finally, so the form is unfrozen even if LoadToForm throws;
                    // otherwise the form would stay frozen.
                    trFORM.Freeze(false);
                }
            
        }


    }
}
