/*
 * Rebuilds the checklist matrix of a maintenance order form for one selected task. First, the rows
 * shown for the previously selected task are flushed from the matrix into the Checklist data
 * table. They are then merged back into an order object built from the form. The table is refilled
 * with the checklist lines of the newly selected task, plus a blank entry line when one is needed.
 * The order is written back to the form so the merged edits and any new blank line persist, and
 * column access is then set from the order status.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceSchedulingData;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.References.PlantMaintenance.WorkCenter;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenancePlan;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterProjectedReading;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionProjectedReading;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Production;
using CylaLia.Core.DI.DataRecords;
using System.Xml.XPath;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderUITools
    {
        /// <summary>
        /// taskUdoRowNum is the index of the task among the order's task lines and is passed to
        /// SetCurrentLine; a negative value only empties the matrix. With loadFromMatrix false the
        /// matrix is not flushed, so the table stays empty after the clear below and the merge step
        /// is skipped.
        /// </summary>
        internal static void LoadChecklist(Form form, int taskUdoRowNum, bool loadFromMatrix = true)
        {
            try
            {
                // Freezing stops the form redrawing while the matrix is cleared and refilled; the
                // finally block below unfreezes it.
                form.Freeze(true);

                Items items = form.Items;
                Item chkMtxItm = items.Item("CheckMtx");
                Matrix chkMtx = chkMtxItm.Specific as Matrix;

                DataSources dataSources = form.DataSources;
                DataTables dts = dataSources.DataTables;
                DataTable dt = dts.Item("Checklist");
                DataRows dr = dt.Rows;
                UserDataSources udss= dataSources.UserDataSources;
                UserDataSource tskUds = udss.Item("TskSelRow");
                try
                {
                    // TskSelRow records the requested row even when it is negative and nothing is
                    // loaded.
                    tskUds.ValueEx = taskUdoRowNum.ToString();

                    // The table is cleared before the flush, so afterwards it holds only what the
                    // matrix shows, which are the rows of the previously selected task.
                    dr.Clear();
                    if (taskUdoRowNum < 0)
                    {
                        // On a negative row the matrix is loaded from the just-cleared table; the
                        // return still passes through the finally block, so the form is unfrozen
                        // and the COM wrappers released.
                        chkMtx.LoadFromDataSourceEx(); // empty
                        return;
                    }

                    if (loadFromMatrix)
                        chkMtx.FlushToDataSource();

                    // A new order object is filled from the form's current data, so it includes
                    // checklist edits that have not been saved; with loadFromMatrix the lines typed
                    // into the form's matrices are read too, as it writes them back below.
                    // UpdateChecklistDataSources runs before the task cursor is set.
                    IMaintenanceOrder mor = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                    mor.LoadFromForm(form, loadFromMatrix);
                    (mor as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder.MaintenanceOrder).UpdateChecklistDataSources();
                    mor.Tasks.SetCurrentLine(taskUdoRowNum);

                    // The task cursor stays on the selected task, so lineNum and taskCode belong
                    // to it; lineNum is the value that checklist lines of this task carry in
                    // U_TaskLineNum.
                    int lineNum = mor.Tasks.U_LineNum;
                    var taskCode = mor.Tasks.U_TaskCode;
                    // Rows exist here only if the matrix was flushed; they are the old task's
                    // lines, waiting to be merged back into the order.
                    if (dr.Count > 0)
                    {
                        int drTaskCode = dt.GetValue("TaskLineNo", 0);
                        // When the selection moves to another task the matrix is cleared; when the
                        // same task is reloaded it is left until LoadFromDataSourceEx refills it.
                        if (drTaskCode != lineNum)
                            chkMtx.Clear();

                        // Rows tagged with task line -1 are not merged back into the order.
                        if (drTaskCode != -1)
                        {
                            int chkLst_Count = mor.Checklists.Count;

                            // Maps each checklist U_LineNum of the flushed task to its index in
                            // the order's checklist collection; Dictionary.Add throws on a
                            // repeated line number, and the outer catch passes that on.
                            Dictionary<int, int> dicLine2Index = new Dictionary<int, int>();
                            for (int i = chkLst_Count - 1; i >= 0; i--)
                            {
                                mor.Checklists.SetCurrentLine(i);
                                if (mor.Checklists.U_TaskLineNum == drTaskCode)
                                {
                                    dicLine2Index.Add(mor.Checklists.U_LineNum, i);
                                }
                            }

                            // The loop bound is the flushed row count, taken once before any rows
                            // are merged.
                            int loadfromds_max_index = dr.Count;

                            for (int i = 0; i < loadfromds_max_index; i++)
                            {
                                int idx = -1;
                                int chkLst_Index = -1;

                                var currentValue = dt.GetValue("LineNo", i);

                                //Skip empty lines
                                if (!(currentValue == 0))
                                {
                                    // LineNo 0 marks a matrix row with no order line behind it and
                                    // is skipped; any other value is looked up to find the
                                    // checklist line it edits.
                                    idx = (int)currentValue;
                                    bool foundidx = dicLine2Index.TryGetValue(idx, out chkLst_Index);

                                    if (!foundidx)
                                    {
                                        // A row whose line number is not found is written into the
                                        // last checklist line, and Add is called once its fields
                                        // are set, so the next unmatched row goes to whatever line
                                        // is then last.
                                        chkLst_Index = mor.Checklists.Count - 1;
                                    }
                                    mor.Checklists.SetCurrentLine(chkLst_Index);
                                    // The task link comes from the flushed rows, not from the
                                    // selected task, so edits made while the old task was shown
                                    // stay with the old task.
                                    mor.Checklists.U_TaskLineNum = drTaskCode;
                                    mor.Checklists.U_Sequence = dt.GetValue("Sequence", i);
                                    mor.Checklists.U_CheckCode = dt.GetValue("CheckCode", i);
                                    mor.Checklists.U_CheckScope = dt.GetValue("CheckScope", i);
                                    var type = dt.GetValue("Type", i);
                                    // Text cells are turned back into enum values with the same
                                    // converters the write-back pass below uses in the other
                                    // direction.
                                    mor.Checklists.U_Type = (CheckpointType)CheckpointTypeConverter.Convert(type);
                                    var required = dt.GetValue("Required", i);
                                    // Y/N cells map to YesNoType; any value other than "Y", blank
                                    // included, becomes No.
                                    mor.Checklists.U_RequiredEntry = (required == "Y" ? YesNoType.Yes : YesNoType.No);
                                    var done = dt.GetValue("Done", i);
                                    mor.Checklists.U_Done = (done == "Y" ? YesNoType.Yes : YesNoType.No);

                                    // Meter Reading
                                    mor.Checklists.U_MeterType = (string)dt.GetValue("MeterType", i);
                                    mor.Checklists.U_ReadingDocNo = (string)dt.GetValue("MeterRead", i);
                                    // Aspect Point
                                    mor.Checklists.U_AspectPointId = (string)dt.GetValue("AspectPointId", i);
                                    mor.Checklists.U_AspectPointDescription = (string)dt.GetValue("AspectPointDescription", i);
                                    mor.Checklists.U_MethodCode = (string)dt.GetValue("MethodCode", i);
                                    mor.Checklists.U_Condition = (string)dt.GetValue("Condition", i);
                                    // Meter Reading Data
                                    mor.Checklists.U_EMReading = (double)dt.GetValue("EMReading", i);

                                    // Inspection Reading
                                    mor.Checklists.U_InspectionDocNo = (string)dt.GetValue("InspRead", i);
                                    mor.Checklists.U_InspectionValue = (double)dt.GetValue("InspectionValue", i);
                                    mor.Checklists.U_Findings = (string)dt.GetValue("Findings", i);

                                    // Master Instruction
                                    mor.Checklists.U_MICode = (string)dt.GetValue("MICode", i);

                                    //FollowUp
                                    var followup = dt.GetValue("FollowUp", i);
                                    mor.Checklists.U_FollowUp = (followup == "Y" ? YesNoType.Yes : YesNoType.No);
                                    // The SrcFollUp cell goes through ToString before conversion,
                                    // unlike the string casts used for most other columns.
                                    mor.Checklists.U_SourceFollowUp = (CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource)(FollowUpSourceConverter.Convert(dt.GetValue("SrcFollUp", i).ToString()));
                                    mor.Checklists.U_MemoFollowUp = (string)dt.GetValue("MemoFollUp", i);

                                    mor.Checklists.U_Remarks = (string)dt.GetValue("Remarks", i);

                                    // Maintenance Order
                                    mor.Checklists.U_TemplateMO = (string)dt.GetValue("TemplateMO", i);
                                    var status = dt.GetValue("StatusMO", i);
                                    mor.Checklists.U_MainOrderStatus = (MaintenanceOrderStatus)MaintenanceOrderStatusConverter.Convert(status.ToString());
                                    mor.Checklists.U_MainOrderPriority = (string)dt.GetValue("PriorityMO", i);
                                    mor.Checklists.U_MainOrderDocument = (string)dt.GetValue("DocumentMO", i);

                                    // Only unmatched rows call Add, after their values are in
                                    // place; matched rows just overwrite the existing line.
                                    if (!foundidx)
                                    {
                                        mor.Checklists.Add();
                                    }
                                }
                            }
                        }
                        // The table is emptied so the pass below fills it with the selected task's
                        // lines only.
                        dr.Clear();
                    }

                    int size = mor.Checklists.Count;

                    // Every checklist line whose U_TaskLineNum equals the selected task's line
                    // number gets one table row, in collection order. RowNo is the 1-based row
                    // position, so three matching lines get RowNo 1, 2 and 3.
                    for (int i = 0; i < size; i++)
                    {
                        mor.Checklists.SetCurrentLine(i);
                        if (mor.Checklists.U_TaskLineNum == lineNum)
                        {
                            dr.Add();
                            int ix = dr.Count - 1;

                            dt.SetValue("RowNo", ix, ix + 1);
                            dt.SetValue("LineNo", ix, mor.Checklists.U_LineNum);
                            dt.SetValue("TaskLineNo", ix, mor.Checklists.U_TaskLineNum);
                            dt.SetValue("Sequence", ix, mor.Checklists.U_Sequence);
                            dt.SetValue("CheckCode", ix, mor.Checklists.U_CheckCode);
                            dt.SetValue("CheckScope", ix, mor.Checklists.U_CheckScope);
                            dt.SetValue("Type", ix, CheckpointTypeConverter.Convert(mor.Checklists.U_Type));
                            dt.SetValue("Required", ix, (mor.Checklists.U_RequiredEntry == YesNoType.Yes ? "Y" : "N"));
                            dt.SetValue("Done", ix, (mor.Checklists.U_Done == YesNoType.Yes ? "Y" : "N"));

                            // Type-dependent columns start blank or zero and are filled only by
                            // the switch branch for the matching checkpoint type, so a row of
                            // another type shows empty cells for them.
                            string mtInstr_meterType = "";
                            string mtInstr_entryType = "";
                            string mtInstr_phsMI = "";

                            // Meter Reading Data
                            string mtRedData_entryUoM = "";
                            string mtRedData_meterReadStatus = "";
                            double mtRedData_emReading = 0;

                            // Aspect Point
                            string aspInsp_aspectPointId = "";
                            string aspInsp_aspectPointDesc = "";
                            string aspInsp_methodCode = "";
                            string aspInsp_condition = "";

                            // Inspection Reading
                            string inspReadData_uom = "";
                            string inspReadData_inspReadStatus = "";

                            // An exception while reading the type-specific values is caught, the
                            // values not yet assigned keep their defaults, and the row is still
                            // added.
                            try
                            {
                                switch (mor.Checklists.U_Type)
                                {
                                    case CheckpointType.MeterReading:
                                        mtInstr_meterType = mor.Checklists.U_MeterType;
                                        mtInstr_entryType = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryTypeConverter.Convert(mor.Checklists.DS_EntryType);
                                        mtInstr_phsMI = mor.Checklists.DS_PhysicalMICode;
                                        mtRedData_entryUoM = mor.Checklists.DS_MeterUnit;
                                        // The reading value and status are shown only once a
                                        // reading document number is present; without one,
                                        // EMReading stays 0 and the status blank even if
                                        // U_EMReading holds a value.
                                        if (!string.IsNullOrWhiteSpace(mor.Checklists.U_ReadingDocNo))
                                        {
                                            mtRedData_emReading = mor.Checklists.U_EMReading;
                                            mtRedData_meterReadStatus = MeterReadingStatusConverter.Convert(mor.Checklists.U_MRStatus);
                                        }
                                        break;
                                    case CheckpointType.AspectInspection:
                                        aspInsp_aspectPointId = mor.Checklists.U_AspectPointId;
                                        aspInsp_aspectPointDesc = mor.Checklists.U_AspectPointDescription;
                                        aspInsp_methodCode = mor.Checklists.U_MethodCode;
                                        aspInsp_condition = mor.Checklists.U_Condition;
                                        inspReadData_uom = mor.Checklists.DS_UoM;
                                        // As with meter readings, the inspection status is filled
                                        // only when an inspection document number exists.
                                        if (!string.IsNullOrWhiteSpace(mor.Checklists.U_InspectionDocNo))
                                        {
                                            inspReadData_inspReadStatus = InspectionReadingStatusConverter.Convert(mor.Checklists.U_InspStatus);
                                        }
                                        break;
                                    case CheckpointType.InspectionReading:
                                        // Inspection reading lines get only their unit here; their
                                        // document number and value are written below for every
                                        // type.
                                        inspReadData_uom = mor.Checklists.DS_UoM;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                            }

                            dt.SetValue("MeterType", ix, mtInstr_meterType);
                            dt.SetValue("EntryType", ix, mtInstr_entryType);
                            dt.SetValue("PhsMICode", ix, mtInstr_phsMI);

                            // This and the columns written after the type-dependent ones come
                            // straight from the line, whatever its checkpoint type.
                            dt.SetValue("MeterRead", ix, mor.Checklists.U_ReadingDocNo);

                            dt.SetValue("AspectPointId", ix, aspInsp_aspectPointId);
                            dt.SetValue("AspectPointDescription", ix, aspInsp_aspectPointDesc);
                            dt.SetValue("MethodCode", ix, aspInsp_methodCode);
                            dt.SetValue("Condition", ix, aspInsp_condition);

                            dt.SetValue("EMReading", ix, mtRedData_emReading);
                            dt.SetValue("MeterUnit", ix, mtRedData_entryUoM);
                            dt.SetValue("MeterReadStatus", ix, mtRedData_meterReadStatus);

                            dt.SetValue("InspRead", ix, mor.Checklists.U_InspectionDocNo);
                            dt.SetValue("InspectionValue", ix, mor.Checklists.U_InspectionValue);
                            dt.SetValue("UoM", ix, inspReadData_uom);
                            dt.SetValue("InspReadStatus", ix, inspReadData_inspReadStatus);

                            dt.SetValue("Findings", ix, mor.Checklists.U_Findings);

                            dt.SetValue("MICode", ix, mor.Checklists.U_MICode);

                            dt.SetValue("FollowUp", ix, (mor.Checklists.U_FollowUp == YesNoType.Yes ? "Y" : "N"));
                            dt.SetValue("SrcFollUp", ix, FollowUpSourceConverter.Convert(mor.Checklists.U_SourceFollowUp));
                            dt.SetValue("MemoFollUp", ix, mor.Checklists.U_MemoFollowUp);

                            dt.SetValue("Remarks", ix, mor.Checklists.U_Remarks);

                            dt.SetValue("TemplateMO", ix, mor.Checklists.U_TemplateMO);
                            dt.SetValue("StatusMO", ix, MaintenanceOrderStatusConverter.Convert(mor.Checklists.U_MainOrderStatus));
                            dt.SetValue("PriorityMO", ix, mor.Checklists.U_MainOrderPriority);
                            dt.SetValue("DocumentMO", ix, mor.Checklists.U_MainOrderDocument);

                            // ConfidenceRating and Completed, like EntryType, PhsMICode,
                            // MeterUnit, MeterReadStatus, UoM and InspReadStatus, are only written
                            // out here; the merge pass above does not read them back from the
                            // table.
                            dt.SetValue("ConfidenceRating", ix, ConfidenceRatingConverter.Convert(mor.Checklists.U_ConfidenceRating));
                            dt.SetValue("Completed", ix, (mor.Checklists.U_Completed == YesNoType.Yes ? "Y" : "N"));
                        }
                    }
                    mor.Checklists.SetCurrentLine(mor.Checklists.Count - 1);

                    // The last row's CheckCode decides whether a blank entry row is still needed.
                    string lastLineTaskCode = "";
                    if (dr.Count > 0)
                        lastLineTaskCode = (string)dt.GetValue("CheckCode", dr.Count - 1);

                    // A blank row is appended only for a task with a task code, and only when the
                    // task shows no lines or its last shown line already has a check code; e.g. a
                    // task with two filled lines gets a third, empty one.
                    if ((dr.Count == 0) || (!string.IsNullOrEmpty(lastLineTaskCode)))
                    {
                        if (!string.IsNullOrEmpty(taskCode))
                        {
                            mor.Checklists.SetCurrentLine(mor.Checklists.Count - 1);
                            // A found order's last line is a saved one, not a blank one waiting: a blank
                            // one is added, so that no saved line is bound to this task.
                            if (!string.IsNullOrEmpty(mor.Checklists.U_CheckCode))
                                mor.Checklists.Add();
                            // The line left current is tied to the selected task; this is either
                            // the blank one just added or an existing blank last line. Only LineNo
                            // and TaskLineNo are filled in its table row.
                            mor.Checklists.U_TaskLineNum = lineNum;
                            dr.Add();
                            int i = dr.Count - 1;
                            dt.SetValue("LineNo", i, mor.Checklists.U_LineNum);
                            dt.SetValue("TaskLineNo", i, mor.Checklists.U_TaskLineNum);
                        }
                    }

                    // The matrix is refilled from the table only after all rows, the blank one
                    // included, are in place.
                    chkMtx.LoadFromDataSourceEx();

                    // Writing the order back puts the merged edits and any blank line added above
                    // on the form, so a later LoadFromForm sees them.
                    mor.LoadToForm(form);

                    // UX column
                    SetColumnsAccessOnCheckpointListMatrix(form,mor.U_MOStatus, dt);

                }
                finally
                {

                    // Releasing the wrappers in the finally block frees them on the early return
                    // and when an exception is thrown. The form passed in is not released, only
                    // unfrozen.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dr);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dts);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tskUds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udss);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chkMtx);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chkMtxItm);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);

                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Any exception is passed on to the caller unchanged.
                throw;
            }
        }
    }
}
