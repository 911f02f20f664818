/*
 * Builds a new operation time recording from the routing operation selected on a manufacturing
 * order form, then shows it in the time recording form. The selected matrix row gives an operation
 * code. The order is loaded from the form and passed through the scheduler's receipted-quantity
 * step. Each qualifying resource line of that operation then adds up to four recording lines:
 * queue, setup, run and stock. Run effort is scaled to the quantity not yet receipted. Journal
 * references and a default series are set on the recording before it is loaded into a frozen form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Works on an open manufacturing order form and returns without doing anything when no row
        /// of the Operation matrix is selected.
        /// </summary>
        private void CreateTimeRecordingOper(global::SAPbouiCOM.Form frm)
        {
            // Searching from 0 in selection order gives the first selected row, or -1 when nothing
            // is selected, which the check below turns into an early return.
            int selectedRow = (frm.Items.Item("Operation").Specific as Matrix).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
            if (selectedRow < 0)
                return;
            DBDataSource udo12 = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
            // Matrix rows count from 1 while data source offsets count from 0, so row 3 reads
            // offset 2. The code is made an int so it can be compared with U_RtgOprCode in the
            // filter.
            var rtgoprcode = Convert.ToInt32(udo12.GetValue("U_RtgOprCode", selectedRow - 1));
            var MOR = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder);

            ((API.Core.UIUDOBean)MOR).LoadFromForm(frm);
            // The order is passed by ref so the scheduler call can replace the instance. It runs
            // before the loop, which reads ReceiptedQuantity on the run lines.
            API.Scheduling.ScheduleManager.FillReceiptedQtyOnMor(ref MOR);

            var OTR = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording);

            // Only filled rows are kept, and only those of the selected operation code that are
            // AsRequired, not of resource type S, and active. Each kept row can add zero to four
            // recording lines.
            foreach (var line in MOR.RoutingOperationResources.Where(p => ((API.Core.ChildBeans)p).IsRowFilled() && p.U_RtgOprCode == rtgoprcode && p.U_IssueType == API.Enumerators.IssueType.AsRequired && p.U_RscType != API.Enumerators.ResourceType.S && p.U_Active == API.Enumerators.YesNoType.Yes))
            {
                // Every block below fills the current line of OTR.Lines and then calls Add. A
                // total of zero or less adds nothing. Working hours are effort times resource
                // count, so a 30-minute queue on 2 resources gives 1 hour.
                if (line.U_QueueTotal > TimeSpan.Zero)
                {
                    OTR.Lines.U_BaseDocNum = MOR.DocNum.ToString();
                    OTR.Lines.U_BaseEntry = MOR.DocEntry;
                    OTR.Lines.U_BaseLineNum = line.U_LineNum;
                    OTR.Lines.U_OprCode = line.U_OprCode;
                    OTR.Lines.U_RscCode = line.U_RscCode;
                    OTR.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Queue;
                    OTR.Lines.U_StartDate = line.U_QueueStartDate;
                    OTR.Lines.U_EndDate = line.U_QueueEndDate;
                    OTR.Lines.U_StartTime = line.U_QueueStartTime;
                    OTR.Lines.U_EndTime = line.U_QueueEndTime;
                    ((OperationTimeRecordingLines)OTR.Lines).U_Effort = line.U_QueueTotal;
                    ((OperationTimeRecordingLines)OTR.Lines).U_FixedCost = line.U_QFixedCost;
                    ((OperationTimeRecordingLines)OTR.Lines).U_VariableCost = line.U_QVariableCost;
                    OTR.Lines.U_NrOfResources = line.U_NrOfResources;
                    ((OperationTimeRecordingLines)OTR.Lines).U_WorkingHours = TimeSpan.FromSeconds(line.U_QueueTotal.TotalSeconds * line.U_NrOfResources);
                    OTR.Lines.U_RelatedType = "-1";
                    OTR.Lines.Add();
                }
                // Setup time is recorded under the PreAggregation time type, with the S-prefixed
                // costs.
                if (line.U_SetupTotal > TimeSpan.Zero)
                {
                    OTR.Lines.U_BaseDocNum = MOR.DocNum.ToString();
                    OTR.Lines.U_BaseEntry = MOR.DocEntry;
                    OTR.Lines.U_BaseLineNum = line.U_LineNum;
                    OTR.Lines.U_OprCode = line.U_OprCode;
                    OTR.Lines.U_RscCode = line.U_RscCode;
                    OTR.Lines.U_TimeType = API.Enumerators.RecordingTimeType.PreAggregation;
                    OTR.Lines.U_StartDate = line.U_SetupStartDate;
                    OTR.Lines.U_EndDate = line.U_SetupEndDate;
                    OTR.Lines.U_StartTime = line.U_SetupStartTime;
                    ((OperationTimeRecordingLines)OTR.Lines).U_Effort = line.U_SetupTotal;
                    OTR.Lines.U_EndTime = line.U_SetupEndTime;
                    ((OperationTimeRecordingLines)OTR.Lines).U_FixedCost = line.U_SFixedCost;
                    ((OperationTimeRecordingLines)OTR.Lines).U_VariableCost = line.U_SVariableCost;
                    OTR.Lines.U_NrOfResources = line.U_NrOfResources;
                    ((OperationTimeRecordingLines)OTR.Lines).U_WorkingHours = TimeSpan.FromSeconds(line.U_SetupTotal.TotalSeconds * line.U_NrOfResources);
                    OTR.Lines.U_RelatedType = "-1";
                    OTR.Lines.Add();
                }
                // A run line is written only while the receipted quantity does not exceed the
                // planned quantity U_Qty. Once more has been receipted, no run time is recorded.
                if (line.U_RunTotal > TimeSpan.Zero && ((API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)line).ReceiptedQuantity <= line.U_Qty)
                {
                    OTR.Lines.U_BaseDocNum = MOR.DocNum.ToString();
                    OTR.Lines.U_BaseEntry = MOR.DocEntry;
                    OTR.Lines.U_BaseLineNum = line.U_LineNum;
                    OTR.Lines.U_OprCode = line.U_OprCode;
                    OTR.Lines.U_RscCode = line.U_RscCode;
                    OTR.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Run;
                    OTR.Lines.U_StartDate = line.U_RunStartDate;
                    OTR.Lines.U_EndDate = line.U_RunEndDate;
                    OTR.Lines.U_StartTime = line.U_RunStartTime;
                    OTR.Lines.U_EndTime = line.U_RunEndTime;
                    OTR.Lines.U_NrOfResources = line.U_NrOfResources;
                    ((OperationTimeRecordingLines)OTR.Lines).U_FixedCost = line.U_RFixedCost;
                    ((OperationTimeRecordingLines)OTR.Lines).U_VariableCost = line.U_RVariableCost;
                    // With nothing receipted yet, the full planned run total and the full quantity
                    // go on the line.
                    if (((API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)line).ReceiptedQuantity == 0)
                    {
                        ((OperationTimeRecordingLines)OTR.Lines).U_Effort = line.U_RunTotal;
                        ((OperationTimeRecordingLines)OTR.Lines).U_WorkingHours = TimeSpan.FromSeconds(line.U_RunTotal.TotalSeconds * line.U_NrOfResources);
                        ((OperationTimeRecordingLines)OTR.Lines).U_ReceiptedQty = line.U_Qty;
                    }
                    else
                    {
                        // Otherwise the run time is recalculated for the remaining quantity. For
                        // example, with U_Qty 10 and 4 receipted, the run time is computed for 6,
                        // and 6 becomes U_ReceiptedQty. A negative result is clamped to zero.
                        var calculatedRunTotal = ((API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)line).CalculateResourceRunTime(line.U_Qty - ((API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)line).ReceiptedQuantity);
                        if (calculatedRunTotal < TimeSpan.Zero)
                            calculatedRunTotal = TimeSpan.Zero;
                        ((OperationTimeRecordingLines)OTR.Lines).U_Effort = calculatedRunTotal;
                        ((OperationTimeRecordingLines)OTR.Lines).U_WorkingHours = TimeSpan.FromSeconds(calculatedRunTotal.TotalSeconds * line.U_NrOfResources);
                        ((OperationTimeRecordingLines)OTR.Lines).U_ReceiptedQty = line.U_Qty - ((API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)line).ReceiptedQuantity;
                    }
                    OTR.Lines.U_RelatedType = "-1";
                    OTR.Lines.Add();
                }
                // Stock time is recorded under the Transfer time type, with the L-prefixed costs.
                if (line.U_StockTotal > TimeSpan.Zero)
                {
                    OTR.Lines.U_BaseDocNum = MOR.DocNum.ToString();
                    OTR.Lines.U_BaseEntry = MOR.DocEntry;
                    OTR.Lines.U_BaseLineNum = line.U_LineNum;
                    OTR.Lines.U_OprCode = line.U_OprCode;
                    OTR.Lines.U_RscCode = line.U_RscCode;
                    OTR.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Transfer;
                    OTR.Lines.U_StartDate = line.U_StockStartDate;
                    OTR.Lines.U_EndDate = line.U_StockEndDate;
                    OTR.Lines.U_StartTime = line.U_StockStartTime;
                    OTR.Lines.U_EndTime = line.U_StockEndTime;
                    ((OperationTimeRecordingLines)OTR.Lines).U_Effort = line.U_StockTotal;
                    ((OperationTimeRecordingLines)OTR.Lines).U_FixedCost = line.U_LFixedCost;
                    ((OperationTimeRecordingLines)OTR.Lines).U_VariableCost = line.U_LVariableCost;
                    OTR.Lines.U_NrOfResources = line.U_NrOfResources;
                    ((OperationTimeRecordingLines)OTR.Lines).U_WorkingHours = TimeSpan.FromSeconds(line.U_StockTotal.TotalSeconds * line.U_NrOfResources);
                    OTR.Lines.U_RelatedType = "-1";
                    OTR.Lines.Add();
                }
            }

            (OTR as API.Documents.OperationTimeRecording.OperationTimeRecording).UpdateJournalReferences();
            // The series is set after all lines are added, from the default that the recordings
            // form provides.
            OTR.Series = OperationTimeRecordingsForm.GetDefaultSeries();

            // Opens a new form of type DORBEFEN_86 through the dispatcher, which receives the
            // filled recording below.
            var otrForm = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm(null);

            // Freezing the form suspends redraw while every field and line is written. The finally
            // block unfreezes it even if LoadToForm throws, so the form is never left frozen.
            try
            {
                otrForm.Freeze(true);
                OTR.LoadToForm(otrForm);
            }
            finally
            {
                otrForm.Freeze(false);
            }
        }
    }
}
