/*
 * Fills the route checklist grid of the maintenance order form for one route task, along one of
 * two paths. On the editable path (add mode, or a route line that names no order), the grid's
 * flushed rows are merged back into an order document loaded from the form. The table is then
 * rebuilt from that document's route checklist lines for the task, a blank entry row is kept at
 * the end, and the document is written back to the form. On the other path, the rows are read from
 * the maintenance order the selected route line points at. The form stays frozen throughout, and
 * the finally block releases each object fetched before the try and unfreezes the form, also after
 * the early return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.Core.DI.Grid.Controls;
using System.Security.AccessControl;
using SAPbobsCOM;
using CylaLia.ProcessForce.Gantt;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.Inspection;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    partial class MaintenanceOrderUITools
    {
        /// <summary>
        /// Loads the checklist of one route task into the "RouteCheck" grid. In add mode the grid's
        /// current edits are first written back into the order being built, and the grid is then
        /// rebuilt from it. In other modes the rows come from the maintenance order linked to the
        /// task, or from the order's own lines where the route line names none. A negative
        /// routeTaskUdoRowNum just shows an empty grid.
        /// </summary>
        [Log]
        internal static void LoadRouteChecklist(SAPbouiCOM.Form form, int routeTaskUdoRowNum, bool loadFromMatrix = true)
        {
            // Freezing stops the form redrawing while the table is cleared and refilled row by
            // row; the finally block unfreezes it on every exit.
            form.Freeze(true);

            // Each of these COM objects is released in the finally block, so any new one fetched
            // here should get a matching release there.
            var items = form.Items;
            var item = items.Item("RouteCheck");
            var mtx = item.Specific as SAPbouiCOM.Matrix;
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dtsRoutCheck = dataTables.Item("RouteCheck");
            var dtRoutCheckRows = dtsRoutCheck.Rows;
            var dtRouteTasks = dataTables.Item("RouteTasks");
            var userDataSources = dataSources.UserDataSources;
            var selectedRouteRowUserDS = userDataSources.Item("RTskSelRow");
            try
            {
                // The selected task row is recorded before any branch, so even a negative value is
                // stored in RTskSelRow when the grid is emptied.
                selectedRouteRowUserDS.ValueEx = routeTaskUdoRowNum.ToString();

                bool add = form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                // Emptying the table first is what leaves the grid blank in the negative case; in
                // add mode the flush that follows writes the grid's rows into it again, and the
                // row count checked further down depends on that.
                dtRoutCheckRows.Clear();
                if (routeTaskUdoRowNum < 0)
                {
                    // Loads the emptied table so the grid shows no rows; no order document is
                    // created on this path.
                    mtx.LoadFromDataSourceEx();
                    return;
                }

                // In add mode the grid's unsaved cell edits are pushed into the data table (on a
                // found order's route line naming no order, below). This lets them be copied into
                // the document below. Passing loadFromMatrix = false skips this and keeps what the
                // table already holds.
                if (add & loadFromMatrix)
                {
                    mtx.FlushToDataSource();
                }

                // A new order document is filled from the form's current data, so it carries
                // unsaved values; this is the document later written back with LoadToForm.
                IMaintenanceOrder udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                udo.LoadFromForm(form);

                // A route line that names no order shows its own tasks in every mode (LoadRouteTasks), so its
                // task's checklist is its own too, with its entry row, and what is typed in it is taken as in add mode.
                int routeLine = -1;
                // ROrdSelRow holds the selected route order row, and it is only checked outside
                // add mode. When parsing fails, int.TryParse sets routeLine to 0, which the else
                // branch then uses as the first route line. A row outside 0 to Count-1 is never
                // treated as an own line.
                bool ownLine = !add && int.TryParse(userDataSources.Item("ROrdSelRow").ValueEx, out routeLine) && routeLine >= 0 && routeLine < udo.RouteMaintenanceOrders.Count;
                if (ownLine)
                {
                    udo.RouteMaintenanceOrders.SetCurrentLine(routeLine);
                    // Only a line whose U_MO is blank or whitespace stays on the editable path; a
                    // line naming an order falls through to the read-only branch.
                    ownLine = string.IsNullOrWhiteSpace(udo.RouteMaintenanceOrders.U_MO);
                }
                if (add || ownLine)
                {
                    // Outside add mode the flush at the top was skipped, so an own line flushes
                    // here instead, before the merge reads the table.
                    if (ownLine && loadFromMatrix)
                        mtx.FlushToDataSource();
                    (udo as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder.MaintenanceOrder).UpdateChecklistDataSources(true);

                    // routeTaskUdoRowNum is a row index into RouteTasks; checklist lines refer to
                    // the task's U_LineNum through U_RouteTaskLineNum, and the task code decides
                    // below whether a blank entry row is offered.
                    udo.RouteTasks.SetCurrentLine(routeTaskUdoRowNum);
                    int ltUdo = udo.RouteTasks.U_LineNum;
                    string tcodeUdo = udo.RouteTasks.U_TaskCode;

                    // Rows present here come from the flush and belong to the task shown before,
                    // taken from the TaskLineNo of the first row.
                    if (dtRoutCheckRows.Count > 0)
                    {
                        int ltDt = (int)dtsRoutCheck.GetValue("TaskLineNo", 0);
                        // When a different task was shown, the matrix is cleared, but the table's
                        // rows are still merged into that earlier task's lines below.
                        if (ltDt != ltUdo)
                        {
                            mtx.Clear();
                        }

                        // Rows whose first TaskLineNo is -1 are not merged and are cleared with
                        // the rest.
                        if (ltDt != -1)
                        {
                            int RouteChecklistsCount = udo.RouteChecklists.Count;
                            // Maps U_LineNum to its index among all route checklist lines, only
                            // for lines of the earlier task; Dictionary.Add throws if two such
                            // lines share a U_LineNum.
                            Dictionary<int, int> checklistsudolnj_to_checklistsudoindex = new Dictionary<int, int>();
                            for (int i = RouteChecklistsCount - 1; i >= 0; --i)
                            {
                                udo.RouteChecklists.SetCurrentLine(i);
                                if (udo.RouteChecklists.U_RouteTaskLineNum == ltDt)
                                {
                                    checklistsudolnj_to_checklistsudoindex.Add(udo.RouteChecklists.U_LineNum, i);
                                }
                            }
                            var dtCheckLength = dtRoutCheckRows.Count;
                            for (var row = 0; row < dtCheckLength; row++)
                            {
                                int checklistslnj = -1;
                                int checklistsudoindex = -1;
                                var v = dtsRoutCheck.GetValue("LineNo", row);
                                // Rows whose LineNo is 0 are skipped and never reach the document.
                                if (v == 0)
                                    continue;
                                checklistslnj = (int)v;
                                if (!checklistsudolnj_to_checklistsudoindex.TryGetValue(checklistslnj, out checklistsudoindex))
                                {
                                    checklistsudoindex = udo.RouteChecklists.Count - 1;
                                }

                                udo.RouteChecklists.SetCurrentLine(checklistsudoindex);

                                // Each grid column is copied back into the line; for ReqEntry,
                                // Done and FollowUp any value other than "Y" becomes No.
                                udo.RouteChecklists.U_RouteTaskLineNum = ltDt;
                                udo.RouteChecklists.U_Sequence = (int)dtsRoutCheck.GetValue("Sequence", row);
                                udo.RouteChecklists.U_CheckCode = dtsRoutCheck.GetValue("CheckCode", row);
                                udo.RouteChecklists.U_CheckScope = dtsRoutCheck.GetValue("CheckScope", row);
                                var checkpointType = dtsRoutCheck.GetValue("Type", row);
                                udo.RouteChecklists.U_Type = CheckpointTypeConverter.Convert(checkpointType);
                                var requiredEntry = dtsRoutCheck.GetValue("ReqEntry", row);
                                udo.RouteChecklists.U_RequiredEntry = (requiredEntry == "Y") ? YesNoType.Yes : YesNoType.No;
                                var done = dtsRoutCheck.GetValue("Done", row);
                                udo.RouteChecklists.U_Done = (done == "Y") ? YesNoType.Yes : YesNoType.No;
                                udo.RouteChecklists.U_MeterType = dtsRoutCheck.GetValue("MeterType", row);
                                udo.RouteChecklists.U_ReadingDocNo = dtsRoutCheck.GetValue("MeterRead", row);
                                udo.RouteChecklists.U_Aspect = dtsRoutCheck.GetValue("Aspect", row);
                                udo.RouteChecklists.U_AspectDescription = dtsRoutCheck.GetValue("AspectDescription", row);
                                udo.RouteChecklists.U_PointType = dtsRoutCheck.GetValue("PointType", row);
                                udo.RouteChecklists.U_PointTypeDescription = dtsRoutCheck.GetValue("PointTypeDescription", row);
                                udo.RouteChecklists.U_MethodCode = dtsRoutCheck.GetValue("MethodCode", row);
                                udo.RouteChecklists.U_Condition = dtsRoutCheck.GetValue("Condition", row);
                                udo.RouteChecklists.U_Findings = dtsRoutCheck.GetValue("Findings", row);
                                udo.RouteChecklists.U_MICode = dtsRoutCheck.GetValue("MICode", row);
                                var followUp = dtsRoutCheck.GetValue("FollowUp", row);
                                udo.RouteChecklists.U_FollowUp = (followUp == "Y") ? YesNoType.Yes : YesNoType.No;
                                udo.RouteChecklists.U_SourceFollowUp = FollowUpSourceConverter.Convert(dtsRoutCheck.GetValue("SrcFollUp", row).ToString());
                                udo.RouteChecklists.U_MemoFollowUp = dtsRoutCheck.GetValue("MemoFollUp", row);
                                udo.RouteChecklists.U_Remarks = dtsRoutCheck.GetValue("Remarks", row);
                                udo.RouteChecklists.U_TemplateMO = dtsRoutCheck.GetValue("TemplateMO", row);
                                udo.RouteChecklists.U_MainOrderStatus = MaintenanceOrderStatusConverter.Convert(dtsRoutCheck.GetValue("StatusMO", row).ToString());
                                udo.RouteChecklists.U_MainOrderPriority = dtsRoutCheck.GetValue("PriorityMO", row);
                                // The lookup repeats only to test membership: a new line is
                                // appended just after a row that took over the last line, so a
                                // fresh blank line follows it.
                                if (!checklistsudolnj_to_checklistsudoindex.TryGetValue(checklistslnj, out checklistsudoindex))
                                {
                                    udo.RouteChecklists.Add();
                                }
                            }
                        }
                        // The merged rows are dropped so the table can be rebuilt from the
                        // document for the requested task.
                        dtRoutCheckRows.Clear();
                    }

                    // Every route checklist line bound to the requested task becomes one table
                    // row, in document order, with RowNo counting from 1.
                    int ccLength = udo.RouteChecklists.Count;
                    for (var i = 0; i < ccLength; i++)
                    {
                        udo.RouteChecklists.SetCurrentLine(i);
                        if (udo.RouteChecklists.U_RouteTaskLineNum == ltUdo)
                        {
                            dtRoutCheckRows.Add(1);
                            var row = dtRoutCheckRows.Count - 1;

                            dtsRoutCheck.SetValue("RowNo", row, row + 1);
                            dtsRoutCheck.SetValue("LineNo", row, udo.RouteChecklists.U_LineNum);
                            dtsRoutCheck.SetValue("TaskLineNo", row, udo.RouteChecklists.U_RouteTaskLineNum);
                            dtsRoutCheck.SetValue("Sequence", row, udo.RouteChecklists.U_Sequence);
                            dtsRoutCheck.SetValue("CheckCode", row, udo.RouteChecklists.U_CheckCode);
                            dtsRoutCheck.SetValue("CheckScope", row, udo.RouteChecklists.U_CheckScope);
                            dtsRoutCheck.SetValue("Type", row, CheckpointTypeConverter.Convert(udo.RouteChecklists.U_Type));
                            dtsRoutCheck.SetValue("ReqEntry", row, udo.RouteChecklists.U_RequiredEntry == YesNoType.Yes ? "Y" : "N");
                            dtsRoutCheck.SetValue("Done", row, udo.RouteChecklists.U_Done == YesNoType.Yes ? "Y" : "N");
                            var MeterType = "";
                            var EntryType = "";
                            var PhysicalMICode = "";
                            // Meter columns are filled only for Meter lines; an exception while
                            // reading them is swallowed, values read before it stay and the rest
                            // remain empty.
                            try
                            {
                                if (udo.RouteChecklists.U_Type == API.Documents.PlantMaintenance.Common.CheckpointType.Meter)
                                {
                                    MeterType = udo.RouteChecklists.U_MeterType;
                                    EntryType = API.Documents.PlantMaintenance.MeterReading.EntryTypeConverter.Convert(udo.RouteChecklists.DS_EntryType);
                                    PhysicalMICode = udo.RouteChecklists.DS_PhysicalMICode;
                                }
                            }
                            catch (Exception) { }
                            dtsRoutCheck.SetValue("MeterType", row, MeterType);
                            dtsRoutCheck.SetValue("EntryType", row, EntryType);
                            dtsRoutCheck.SetValue("PhsMICode", row, PhysicalMICode);
                            dtsRoutCheck.SetValue("MeterRead", row, udo.RouteChecklists.U_ReadingDocNo);
                            var Aspect = "";
                            var AspectDescription = "";
                            var PointType = "";
                            var PointTypeDescription = "";
                            var MethodCode = "";
                            var Condition = "";
                            // Aspect and point columns are kept only for Activity lines, while the
                            // aspect point columns are always blank on this path.
                            if (udo.RouteChecklists.U_Type == API.Documents.PlantMaintenance.Common.CheckpointType.Activity)
                            {
                                Aspect = udo.RouteChecklists.U_Aspect;
                                AspectDescription = udo.RouteChecklists.U_AspectDescription;
                                PointType = udo.RouteChecklists.U_PointType;
                                PointTypeDescription = udo.RouteChecklists.U_PointTypeDescription;
                                MethodCode = udo.RouteChecklists.U_MethodCode;
                                Condition = udo.RouteChecklists.U_Condition;
                            }
                            dtsRoutCheck.SetValue("AspectPointId", row, "");
                            dtsRoutCheck.SetValue("AspectPointDescription", row, "");
                            dtsRoutCheck.SetValue("Aspect", row, Aspect);
                            dtsRoutCheck.SetValue("AspectDescription", row, AspectDescription);
                            dtsRoutCheck.SetValue("PointType", row, PointType);
                            dtsRoutCheck.SetValue("PointTypeDescription", row, PointTypeDescription);
                            dtsRoutCheck.SetValue("MethodCode", row, MethodCode);
                            dtsRoutCheck.SetValue("Condition", row, Condition);

                            dtsRoutCheck.SetValue("Findings", row, udo.RouteChecklists.U_Findings);
                            dtsRoutCheck.SetValue("MICode", row, udo.RouteChecklists.U_MICode);
                            dtsRoutCheck.SetValue("FollowUp", row, udo.RouteChecklists.U_FollowUp == YesNoType.Yes ? "Y" : "N");
                            dtsRoutCheck.SetValue("SrcFollUp", row, FollowUpSourceConverter.Convert(udo.RouteChecklists.U_SourceFollowUp));
                            dtsRoutCheck.SetValue("MemoFollUp", row, udo.RouteChecklists.U_MemoFollowUp);
                            dtsRoutCheck.SetValue("Remarks", row, udo.RouteChecklists.U_Remarks);
                            dtsRoutCheck.SetValue("TemplateMO", row, udo.RouteChecklists.U_TemplateMO);
                            dtsRoutCheck.SetValue("StatusMO", row, MaintenanceOrderStatusConverter.Convert(udo.RouteChecklists.U_MainOrderStatus));
                            dtsRoutCheck.SetValue("PriorityMO", row, udo.RouteChecklists.U_MainOrderPriority);
                        }
                    }

                    // The last row's check code; a blank one means the grid already ends in an
                    // empty entry row.
                    string tc = "";
                    if (dtRoutCheckRows.Count > 0)
                    {
                        tc = (string)dtsRoutCheck.GetValue("CheckCode", dtRoutCheckRows.Count - 1);
                    }
                    // An entry row is added only when the task has a code and the grid is empty or
                    // ends in a filled row. For example, a task with two filled checklist lines
                    // gets a third, empty row; a task with no code gets none.
                    if ((dtRoutCheckRows.Count == 0 || !string.IsNullOrEmpty(tc)) && !string.IsNullOrEmpty(tcodeUdo))
                    {
                        // This moves to the last checklist line of the whole document, not of this
                        // task.
                        udo.RouteChecklists.SetCurrentLine(udo.RouteChecklists.Count - 1);
                        // Where the last line is a saved one, not a blank one waiting, a blank one is added, so
                        // that no saved line is bound to this task.
                        if (!string.IsNullOrEmpty(udo.RouteChecklists.U_CheckCode))
                            udo.RouteChecklists.Add();
                        // The line, new or already blank, is bound to the requested task, so what
                        // is typed into it is merged under ltUdo on the next call.
                        udo.RouteChecklists.U_RouteTaskLineNum = ltUdo;

                        dtRoutCheckRows.Add(1);
                        var row = dtRoutCheckRows.Count - 1;
                        // Only LineNo and TaskLineNo are set, the two columns the merge above
                        // reads to place a row.
                        dtsRoutCheck.SetValue("LineNo", row, udo.RouteChecklists.U_LineNum);
                        dtsRoutCheck.SetValue("TaskLineNo", row, udo.RouteChecklists.U_RouteTaskLineNum);
                    }
                }
                else
                {
                    // The route line shown (its order's task rows carry MainLineNo -1); with none, the
                    // first route maintenance order line is used.
                    udo.RouteMaintenanceOrders.SetCurrentLine(Math.Max(routeLine, 0));
                    string moCode = udo.RouteMaintenanceOrders.U_MO;
                    IMaintenanceOrder mo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                    // The order named on the route line is loaded separately; if the code is blank
                    // or GetByKey returns non-zero, no rows are added and the grid stays empty.
                    if (!string.IsNullOrWhiteSpace(moCode) && mo.GetByKey(moCode) == 0)
                    {
                        (mo as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder.MaintenanceOrder).UpdateChecklistDataSources(false);
                        // Here routeTaskUdoRowNum indexes the linked order's own Tasks, and its
                        // checklist lines are matched through U_TaskLineNum.
                        mo.Tasks.SetCurrentLine(routeTaskUdoRowNum);
                        int ltUdo = mo.Tasks.U_LineNum;

                        var cmLength = mo.Checklists.Count;
                        for (var i = 0; i < cmLength; i++)
                        {
                            mo.Checklists.SetCurrentLine(i);
                            if (mo.Checklists.U_TaskLineNum == ltUdo)
                            {
                                dtRoutCheckRows.Add(1);
                                var row = dtRoutCheckRows.Count - 1;

                                dtsRoutCheck.SetValue("RowNo", row, row + 1);
                                dtsRoutCheck.SetValue("LineNo", row, mo.Checklists.U_LineNum);
                                // On this path TaskLineNo takes the row index rather than the
                                // task's line number.
                                dtsRoutCheck.SetValue("TaskLineNo", row, routeTaskUdoRowNum);
                                dtsRoutCheck.SetValue("Sequence", row, mo.Checklists.U_Sequence);
                                dtsRoutCheck.SetValue("CheckCode", row, mo.Checklists.U_CheckCode);
                                dtsRoutCheck.SetValue("CheckScope", row, mo.Checklists.U_CheckScope);
                                dtsRoutCheck.SetValue("Type", row, CheckpointTypeConverter.Convert(mo.Checklists.U_Type));
                                dtsRoutCheck.SetValue("ReqEntry", row, mo.Checklists.U_RequiredEntry == YesNoType.Yes ? "Y" : "N");
                                dtsRoutCheck.SetValue("Done", row, mo.Checklists.U_Done == YesNoType.Yes ? "Y" : "N");
                                dtsRoutCheck.SetValue("MeterType", row, mo.Checklists.U_MeterType);

                                var entryType = "";
                                var physicalMICode = "";
                                // Entry type and physical MI code apply only to Meter lines, while
                                // the meter type is copied for every line here.
                                if (mo.Checklists.U_Type == API.Documents.PlantMaintenance.Common.CheckpointType.Meter)
                                {
                                    entryType = API.Documents.PlantMaintenance.MeterReading.EntryTypeConverter.Convert(mo.Checklists.DS_EntryType);
                                    physicalMICode = mo.Checklists.DS_PhysicalMICode;
                                }
                                dtsRoutCheck.SetValue("EntryType", row, entryType);
                                dtsRoutCheck.SetValue("PhsMICode", row, physicalMICode);

                                dtsRoutCheck.SetValue("MeterRead", row, mo.Checklists.U_ReadingDocNo);

                                // Unlike the editable path, the aspect point columns are filled
                                // and the aspect and point type columns left blank. The reading,
                                // inspection and order document columns are set only on this path.
                                dtsRoutCheck.SetValue("AspectPointId", row, mo.Checklists.U_AspectPointId);
                                dtsRoutCheck.SetValue("AspectPointDescription", row, mo.Checklists.U_AspectPointDescription);
                                dtsRoutCheck.SetValue("MethodCode", row, mo.Checklists.U_MethodCode);
                                dtsRoutCheck.SetValue("Condition", row, mo.Checklists.U_Condition);

                                dtsRoutCheck.SetValue("Aspect", row, "");
                                dtsRoutCheck.SetValue("AspectDescription", row, "");
                                dtsRoutCheck.SetValue("PointType", row, "");
                                dtsRoutCheck.SetValue("PointTypeDescription", row, "");

                                dtsRoutCheck.SetValue("EMReading", row, mo.Checklists.U_EMReading);
                                dtsRoutCheck.SetValue("InspRead", row, mo.Checklists.U_InspectionDocNo);
                                dtsRoutCheck.SetValue("InspectionValue", row, mo.Checklists.U_InspectionValue);
                                dtsRoutCheck.SetValue("Findings", row, mo.Checklists.U_Findings);
                                dtsRoutCheck.SetValue("MICode", row, mo.Checklists.U_MICode);
                                dtsRoutCheck.SetValue("FollowUp", row, mo.Checklists.U_FollowUp == YesNoType.Yes ? "Y" : "N");
                                dtsRoutCheck.SetValue("SrcFollUp", row, FollowUpSourceConverter.Convert(mo.Checklists.U_SourceFollowUp));
                                dtsRoutCheck.SetValue("MemoFollUp", row, mo.Checklists.U_MemoFollowUp);
                                dtsRoutCheck.SetValue("Remarks", row, mo.Checklists.U_Remarks);
                                dtsRoutCheck.SetValue("TemplateMO", row, mo.Checklists.U_TemplateMO);
                                dtsRoutCheck.SetValue("StatusMO", row, MaintenanceOrderStatusConverter.Convert(mo.Checklists.U_MainOrderStatus));
                                dtsRoutCheck.SetValue("PriorityMO", row, mo.Checklists.U_MainOrderPriority);
                                dtsRoutCheck.SetValue("DocumentMO", row, mo.Checklists.U_MainOrderDocument);
                            }
                        }
                    }
                }

                // The matrix shows the table as built; the document, with any merged edits and
                // added blank line, is then written back to the form.
                mtx.LoadFromDataSourceEx();
                udo.LoadToForm(form);
                if(add)
                {
                    // Column access is adjusted only in add mode, after the rows are loaded, and
                    // it is passed the filled table.
                    SetColumnsAccessOnRouteCheckpointListMatrix(form, dtsRoutCheck);
                }
            }
            finally
            {
                // These releases run on every exit, including the early return. The form and the
                // order documents are not released here, and unfreezing comes last.
                Core.DI.Tools.Memory.ReleaseComObject(selectedRouteRowUserDS);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dtRouteTasks);
                Core.DI.Tools.Memory.ReleaseComObject(dtRoutCheckRows);
                Core.DI.Tools.Memory.ReleaseComObject(dtsRoutCheck);
                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                Core.DI.Tools.Memory.ReleaseComObject(mtx);
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(items);
                form.Freeze(false);
            }
        }
    }
}
