/*
 * Turns the resource rows a user selected in a manufacturing order's operation-resource grid into
 * one new operation time recording, then shows it in a newly opened form. The order is rebuilt
 * from the open form and its receipted quantities are filled in. Then, for each selected row, the
 * matching routing operation resource is found and one recording line is appended per time phase
 * with a positive total (queue, setup, run, storage), or a single run line when all four are zero.
 * After the loop, journal references and the default series are set, and the document is loaded
 * into the form while it is frozen.
 */
using CylaLia.Core.DI.Database.Helpers.RecordsCount;
using CylaLia.Core.DI.Database.Interfaces;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Wizard.Actions.Executors;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UDO;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrders;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings;
using CylaLia.ProcessForce.UI.Menu;
using CylaLia.ProcessForce.UI.Wizard.Actions.Executors;
using CylaLia.ProcessForce.UI.Wizard.Actions.ManufacturingOrders;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Forms = CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {

        /// <summary>
        /// Reads the selection from frm's resource grid and builds the recording from that same
        /// form's order data, so frm must be the manufacturing order form holding the "OprRscGrd"
        /// grid. This method does not save the recording; it only loads it into a form.
        /// </summary>
        private void CreateTimeRecordingResource(Form frm)
        {
            Grid oGrid = frm.Items.Item("OprRscGrd").Specific;
            List<int> selectedIndexes = new List<int>();
            // Collects DataTable indexes rather than grid positions, so later GetValue calls read
            // the row the user actually selected even when grid and table order differ.
            for (int i = 0; i < oGrid.Rows.SelectedRows.Count; i++)
            {
                selectedIndexes.Add(oGrid.GetDataTableRowIndex(oGrid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
            }

            // With no rows selected, nothing is built and no form is opened.
            if (selectedIndexes.Count == 0) return;

            var Source = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
            // Starts from an empty order document and fills it from the form on the next line, so
            // values come from what the form currently shows.
            var Mor = (API.Documents.ManufacturingOrder.IManufacturingOrder)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder);

            (Mor as API.Core.UIUDOBean).LoadFromForm(frm);
            // Must run before the loop: the run-time branches below rely on each resource's
            // ReceiptedQuantity, which this call fills. The order is passed by ref, so the call
            // may replace the reference held in Mor.
            CylaLia.ProcessForce.API.Scheduling.ScheduleManager.FillReceiptedQtyOnMor(ref Mor);

            // A single recording collects the lines for every selected row; lines are only
            // appended, never cleared.
            var otr = (IOperationTimeRecording)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording);
            foreach (int index in selectedIndexes)
            {
                // Both codes are read from the grid's DataTable as int and together identify one
                // routing operation resource on the order.
                int oprcode = oGrid.DataTable.GetValue("U_RtgOprCode", index);
                int oprsc = oGrid.DataTable.GetValue("U_RtgOprRscCode", index);
                // FirstOrDefault takes the first resource matching both codes; if none matches,
                // the selected row adds no lines.
                var rsc = Mor.RoutingOperationResources.FirstOrDefault(p => p.U_RtgOprCode == oprcode && p.U_RtgOprRscCode == oprsc);

                if (rsc != null)
                {
                    // Each phase block fills the same base-document, operation, resource, date,
                    // time and cost fields, then calls Add; the order of blocks fixes the line
                    // order: queue, setup, run, storage. Working hours are effort times resource
                    // count, e.g. a 2-hour queue on 3 resources gives 6 hours.
                    if (rsc.U_QueueTotal > TimeSpan.Zero)
                    {
                        otr.Lines.U_BaseDocNum = Mor.DocNum.ToString();
                        otr.Lines.U_BaseEntry = Mor.DocEntry;
                        otr.Lines.U_BaseLineNum = rsc.U_LineNum;
                        otr.Lines.U_OprCode = rsc.U_OprCode;
                        otr.Lines.U_RscCode = rsc.U_RscCode;
                        otr.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Queue;
                        otr.Lines.U_StartDate = rsc.U_QueueStartDate;
                        otr.Lines.U_EndDate = rsc.U_QueueEndDate;
                        otr.Lines.U_StartTime = rsc.U_QueueStartTime;
                        otr.Lines.U_EndTime = rsc.U_QueueEndTime;
                        ((OperationTimeRecordingLines)otr.Lines).U_Effort = rsc.U_QueueTotal;
                        ((OperationTimeRecordingLines)otr.Lines).U_FixedCost = rsc.U_QFixedCost;
                        ((OperationTimeRecordingLines)otr.Lines).U_VariableCost = rsc.U_QVariableCost;
                        otr.Lines.U_NrOfResources = rsc.U_NrOfResources;
                        ((OperationTimeRecordingLines)otr.Lines).U_WorkingHours = TimeSpan.FromSeconds(rsc.U_QueueTotal.TotalSeconds * rsc.U_NrOfResources);
                        otr.Lines.U_RelatedType = "-1";
                        otr.Lines.Add();
                    }
                    // Setup line, built like the queue line from the setup dates, times, total and
                    // S-prefixed costs.
                    if (rsc.U_SetupTotal > TimeSpan.Zero)
                    {
                        otr.Lines.U_BaseDocNum = Mor.DocNum.ToString();
                        otr.Lines.U_BaseEntry = Mor.DocEntry;
                        otr.Lines.U_BaseLineNum = rsc.U_LineNum;
                        otr.Lines.U_OprCode = rsc.U_OprCode;
                        otr.Lines.U_RscCode = rsc.U_RscCode;
                        otr.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Setup;
                        otr.Lines.U_StartDate = rsc.U_SetupStartDate;
                        otr.Lines.U_EndDate = rsc.U_SetupEndDate;
                        otr.Lines.U_StartTime = rsc.U_SetupStartTime;
                        otr.Lines.U_EndTime = rsc.U_SetupEndTime;
                        ((OperationTimeRecordingLines)otr.Lines).U_Effort = rsc.U_SetupTotal;
                        ((OperationTimeRecordingLines)otr.Lines).U_FixedCost = rsc.U_SFixedCost;
                        ((OperationTimeRecordingLines)otr.Lines).U_VariableCost = rsc.U_SVariableCost;
                        otr.Lines.U_NrOfResources = rsc.U_NrOfResources;
                        ((OperationTimeRecordingLines)otr.Lines).U_WorkingHours = TimeSpan.FromSeconds(rsc.U_SetupTotal.TotalSeconds * rsc.U_NrOfResources);
                        otr.Lines.U_RelatedType = "-1";
                        otr.Lines.Add();
                    }
                    // A run line is written only while the receipted quantity does not exceed the
                    // planned quantity; once more has been receipted than planned, no run line is
                    // added even if a run total exists.
                    if (rsc.U_RunTotal > TimeSpan.Zero && ((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)rsc).ReceiptedQuantity <= rsc.U_Qty)
                    {
                        otr.Lines.U_BaseDocNum = Mor.DocNum.ToString();
                        otr.Lines.U_BaseEntry = Mor.DocEntry;
                        otr.Lines.U_BaseLineNum = rsc.U_LineNum;
                        otr.Lines.U_OprCode = rsc.U_OprCode;
                        otr.Lines.U_RscCode = rsc.U_RscCode;
                        otr.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Run;
                        otr.Lines.U_StartDate = rsc.U_RunStartDate;
                        otr.Lines.U_EndDate = rsc.U_RunEndDate;
                        otr.Lines.U_StartTime = rsc.U_RunStartTime;
                        otr.Lines.U_EndTime = rsc.U_RunEndTime;
                        otr.Lines.U_NrOfResources = rsc.U_NrOfResources;
                        ((OperationTimeRecordingLines)otr.Lines).U_FixedCost = rsc.U_RFixedCost;
                        ((OperationTimeRecordingLines)otr.Lines).U_VariableCost = rsc.U_RVariableCost;
                        // Nothing receipted yet: the full planned run total is recorded, and the
                        // receipted quantity on the line is the whole planned quantity.
                        if (((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)rsc).ReceiptedQuantity == 0)
                        {
                            ((OperationTimeRecordingLines)otr.Lines).U_Effort = rsc.U_RunTotal;
                            ((OperationTimeRecordingLines)otr.Lines).U_WorkingHours = TimeSpan.FromSeconds(rsc.U_RunTotal.TotalSeconds * rsc.U_NrOfResources);
                            ((OperationTimeRecordingLines)otr.Lines).U_ReceiptedQty = rsc.U_Qty;
                        }
                        else
                        {
                            // Partly receipted: effort is the run time for the remaining quantity
                            // only. For example, with 10 planned and 4 receipted, run time is
                            // calculated for 6 units and the line's receipted quantity is 6.
                            var effort = ((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)rsc).CalculateResourceRunTime(rsc.U_Qty - ((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)rsc).ReceiptedQuantity);
                            // A negative calculated run time is clamped to zero, so effort and
                            // working hours never go below zero.
                            if (effort < TimeSpan.Zero) effort = TimeSpan.Zero;
                            ((OperationTimeRecordingLines)otr.Lines).U_Effort = effort;
                            ((OperationTimeRecordingLines)otr.Lines).U_WorkingHours = TimeSpan.FromSeconds(effort.TotalSeconds * rsc.U_NrOfResources);
                            ((OperationTimeRecordingLines)otr.Lines).U_ReceiptedQty = rsc.U_Qty - ((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)rsc).ReceiptedQuantity;
                        }

                        otr.Lines.U_RelatedType = "-1";
                        otr.Lines.Add();
                    }
                    // Storage line, taken from the stock dates, times and total with the
                    // L-prefixed costs.
                    if (rsc.U_StockTotal > TimeSpan.Zero)
                    {
                        otr.Lines.U_BaseDocNum = Mor.DocNum.ToString();
                        otr.Lines.U_BaseEntry = Mor.DocEntry;
                        otr.Lines.U_BaseLineNum = rsc.U_LineNum;
                        otr.Lines.U_OprCode = rsc.U_OprCode;
                        otr.Lines.U_RscCode = rsc.U_RscCode;
                        otr.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Storage;
                        otr.Lines.U_StartDate = rsc.U_StockStartDate;
                        otr.Lines.U_EndDate = rsc.U_StockEndDate;
                        otr.Lines.U_StartTime = rsc.U_StockStartTime;
                        otr.Lines.U_EndTime = rsc.U_StockEndTime;
                        ((OperationTimeRecordingLines)otr.Lines).U_Effort = rsc.U_StockTotal;
                        ((OperationTimeRecordingLines)otr.Lines).U_FixedCost = rsc.U_LFixedCost;
                        ((OperationTimeRecordingLines)otr.Lines).U_VariableCost = rsc.U_LVariableCost;
                        otr.Lines.U_NrOfResources = rsc.U_NrOfResources;
                        ((OperationTimeRecordingLines)otr.Lines).U_WorkingHours = TimeSpan.FromSeconds(rsc.U_StockTotal.TotalSeconds * rsc.U_NrOfResources);
                        otr.Lines.U_RelatedType = "-1";
                        otr.Lines.Add();
                    }
                    // When a resource has no time in any phase, one run line is still written so
                    // the resource appears in the recording. Unlike the run block above, this
                    // branch neither checks receipted against planned quantity nor sets the line's
                    // receipted quantity.
                    if (rsc.U_StockTotal == TimeSpan.Zero && rsc.U_SetupTotal == TimeSpan.Zero && rsc.U_RunTotal == TimeSpan.Zero && rsc.U_QueueTotal == TimeSpan.Zero)
                    {
                        otr.Lines.U_BaseDocNum = Mor.DocNum.ToString();
                        otr.Lines.U_BaseEntry = Mor.DocEntry;
                        otr.Lines.U_BaseLineNum = rsc.U_LineNum;
                        otr.Lines.U_OprCode = rsc.U_OprCode;
                        otr.Lines.U_RscCode = rsc.U_RscCode;
                        otr.Lines.U_TimeType = API.Enumerators.RecordingTimeType.Run;
                        otr.Lines.U_StartDate = rsc.U_RunStartDate;
                        otr.Lines.U_EndDate = rsc.U_RunEndDate;
                        otr.Lines.U_StartTime = rsc.U_RunStartTime;
                        otr.Lines.U_EndTime = rsc.U_RunEndTime;
                        otr.Lines.U_NrOfResources = rsc.U_NrOfResources;
                        ((OperationTimeRecordingLines)otr.Lines).U_FixedCost = rsc.U_RFixedCost;
                        ((OperationTimeRecordingLines)otr.Lines).U_VariableCost = rsc.U_RVariableCost;
                        // With nothing receipted, effort here is the run total, which this branch
                        // already knows is zero.
                        if (((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)rsc).ReceiptedQuantity == 0)
                        {
                            ((OperationTimeRecordingLines)otr.Lines).U_Effort = rsc.U_RunTotal;
                            ((OperationTimeRecordingLines)otr.Lines).U_WorkingHours = TimeSpan.FromSeconds(rsc.U_RunTotal.TotalSeconds * rsc.U_NrOfResources);
                        }
                        else
                        {
                            // If more was receipted than planned, the quantity passed is negative;
                            // any negative run time that results is clamped to zero on the next
                            // line.
                            var effort = ((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)rsc).CalculateResourceRunTime(rsc.U_Qty - ((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrderRoutingOperationResources)rsc).ReceiptedQuantity);
                            if (effort < TimeSpan.Zero) effort = TimeSpan.Zero;
                            ((OperationTimeRecordingLines)otr.Lines).U_Effort = effort;
                            ((OperationTimeRecordingLines)otr.Lines).U_WorkingHours = TimeSpan.FromSeconds(effort.TotalSeconds * rsc.U_NrOfResources);
                        }
                        otr.Lines.U_RelatedType = "-1";
                        otr.Lines.Add();
                    }

                }


            }

            (otr as API.Documents.OperationTimeRecording.OperationTimeRecording).UpdateJournalReferences();
            // The series comes from the recording form's default rather than from the order.
            otr.Series=OperationTimeRecordingsForm.GetDefaultSeries();
            // Opens a new instance of the recording form; the document is loaded into this form,
            // not into frm.
            var formOtr = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            try
            {
                // Freezing holds the form's redraw while many fields and lines are written.
                formOtr.Freeze(true);
                otr.LoadToForm(formOtr);
            }
            finally
            {
                // Runs in finally so the form is unfrozen even if LoadToForm throws.
                formOtr.Freeze(false);
            }
        }
    }
}
