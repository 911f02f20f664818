/*
 * Keeps a maintenance order form's route-task grid in step with the route line chosen in the
 * route-order list. Grid rows are flushed into the "RouteTasks" data table and written back into
 * the order's route tasks under the line the grid showed before. The table is then refilled either
 * from the order's own route tasks for the new line or, read-only, from the tasks of the order
 * that line references. The order object is read from the form first and written back last, and
 * the form stays frozen in between.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Enumerators;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderUITools
    {
        /// <summary>
        /// Rebuilds the route-task grid for one route line. A negative row number empties the grid.
        /// Grid edits to the previously shown line are first written back into the order's route
        /// tasks; in add mode, and for a route line naming no order, the grid is then rebuilt from
        /// them; otherwise the tasks are read from the maintenance order the route line references.
        /// </summary>
        [Log(AttributeTargetMemberAttributes = MulticastAttributes.Internal | MulticastAttributes.Static)]
        internal static void LoadRouteTasks(Form form, int maintenanceOrderUdoRowNo, bool loadFromMatrix = true)
        {
            // The inner finally releases the COM wrappers and unfreezes the form, including on the
            // early return for a negative row number.
            try
            {
                form.Freeze(true);

                Items items = form.Items;
                Item item = items.Item("RouteTasks");
                Matrix matrix = item.Specific as Matrix;
                DataSource dataSources = form.DataSources;
                DataTables dataTables = dataSources.DataTables;
                DataTable dataTable = dataTables.Item("RouteTasks");
                DataRows rows = dataTable.Rows;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource userDataSource = userDataSources.Item("ROrdSelRow");
                try
                {
                    // Stored before any other step, so a negative selection is recorded too.
                    userDataSource.ValueEx = maintenanceOrderUdoRowNo.ToString();
                    bool isAddMode = form.Mode == BoFormMode.fm_ADD_MODE;

                    // Emptying the table first means that after the flush it holds only what the
                    // matrix showed; in the negative case it stays empty, so the grid is shown
                    // blank.
                    rows.Clear();
                    if (maintenanceOrderUdoRowNo < 0)
                    {
                        matrix.LoadFromDataSourceEx(false);
                        return;
                    }

                    if (loadFromMatrix)
                    {
                        // With loadFromMatrix false nothing is flushed, so the table stays empty,
                        // the write-back below is skipped and unsaved grid edits are dropped.
                        matrix.FlushToDataSource();
                    }

                    // A fresh order object filled from the form's data; every change below is made
                    // on it and only reaches the form through LoadToForm at the end.
                    var maintenanceOrder = (IMaintenanceOrder)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                    maintenanceOrder.LoadFromForm(form);
                    // The argument is a row index into the route-order lines, whereas grid rows
                    // and route tasks are linked by the line's stored U_LineNum, which is read
                    // next.
                    maintenanceOrder.RouteMaintenanceOrders.SetCurrentLine(maintenanceOrderUdoRowNo);

                    int routeMaintenanceOrderLineNumber = maintenanceOrder.RouteMaintenanceOrders.U_LineNum;
                    string routeMaintenanceOrderCode = maintenanceOrder.RouteMaintenanceOrders.U_Code;
                    string routeMaintenanceOrderNumber = maintenanceOrder.RouteMaintenanceOrders.U_MO;

                    //Add Mode : restore current selection; a route line that names no order shows its own tasks.
                    // The rows flushed above are written back in every mode (a route line's order's rows carry MainLineNo -1).
                    bool ownTasks = isAddMode || string.IsNullOrWhiteSpace(routeMaintenanceOrderNumber);
                    if (loadFromMatrix)
                    {
                        if (rows.Count > 0)
                        {
                            // Every row this method fills for one route line carries the same
                            // MainLineNo (-1 for copied rows), so row 0 tells which line the grid
                            // showed before.
                            int UIRouteTaskMainLineNo = dataTable.GetValue("MainLineNo", 0);
                            if (UIRouteTaskMainLineNo != routeMaintenanceOrderLineNumber)
                            {
                                // Only the matrix display is cleared; the flushed rows in the data
                                // table still feed the write-back below.
                                matrix.Clear();
                            }
                            if (UIRouteTaskMainLineNo != -1)
                            {
                                int count = maintenanceOrder.RouteTasks.Count;
                                // Maps task line number to position among the tasks of the
                                // previously shown line, e.g. tasks at positions 1 and 3 with
                                // MainOrderLineNo 2 and LineNum 7 and 9 give {7:1, 9:3}; a
                                // repeated LineNum under one main line makes Add throw.
                                var tasksByMainLineNo = new Dictionary<int, int>();
                                for (int n = count - 1; n >= 0; n--)
                                {
                                    maintenanceOrder.RouteTasks.SetCurrentLine(n);
                                    if (maintenanceOrder.RouteTasks.U_MainOrderLineNo == UIRouteTaskMainLineNo)
                                    {
                                        tasksByMainLineNo.Add(maintenanceOrder.RouteTasks.U_LineNum, n);
                                    }
                                }

                                for (int i = 0, len = rows.Count; i < len; i++)
                                {
                                    int taskLine = -1;
                                    int position = -1;
                                    var currentTaskLine = dataTable.GetValue("TaskLineNo", i);
                                    // Rows without a task line number are not written back.
                                    if (currentTaskLine ==  0)
                                    {
                                        continue;
                                    }
                                    taskLine = currentTaskLine;
                                    bool taskExists = tasksByMainLineNo.TryGetValue(taskLine,out position);
                                    // The entry row left empty is not written back either (its line stays empty).
                                    if (!taskExists && string.IsNullOrEmpty(dataTable.GetValue("TaskCode", i)))
                                    {
                                        continue;
                                    }
                                    if (!taskExists)
                                    {
                                        // A row with no matching task is written into the last
                                        // route-task line, and the Add below then appends a new
                                        // line, so a blank trailing line stays available for the
                                        // next new row.
                                        position = maintenanceOrder.RouteTasks.Count - 1;
                                    }

                                    maintenanceOrder.RouteTasks.SetCurrentLine(position);
                                    // The previously shown line's number, read from the grid, not
                                    // the newly selected one, so edits stay with the route line
                                    // they were made on.
                                    maintenanceOrder.RouteTasks.U_MainOrderLineNo = UIRouteTaskMainLineNo;
                                    maintenanceOrder.RouteTasks.U_Sequence = dataTable.GetValue("Sequence", i);
                                    maintenanceOrder.RouteTasks.U_TaskCode = dataTable.GetValue("TaskCode", i);
                                    maintenanceOrder.RouteTasks.U_TaskName = dataTable.GetValue("TaskName", i);
                                    maintenanceOrder.RouteTasks.U_Trade = dataTable.GetValue("Trade", i);
                                    // The grid holds the duration as text; the reverse conversion
                                    // is used when the grid is filled below.
                                    maintenanceOrder.RouteTasks.U_EstimatedDuration = MaintenanceOrderTools.ConvertStringAsTimeSpan(dataTable.GetValue("EstDur", i));
                                    maintenanceOrder.RouteTasks.U_PeopleRequired = dataTable.GetValue("PeopleReq", i);
                                    var done = dataTable.GetValue("Done", i);
                                    // Only an exact "Y" counts as done; any other value, empty
                                    // included, becomes no.
                                    maintenanceOrder.RouteTasks.U_Done = done == "Y" ? YesNoType.ntYes : YesNoType.ntNo;
                                    if (!taskExists)
                                    {
                                        maintenanceOrder.RouteTasks.Add();
                                    }
                                }
                            }
                            // Emptied so the refills below start at row 0 and RowNo numbering
                            // restarts at 1.
                            rows.Clear();
                        }
                    }
                    if (ownTasks)
                    {
                        // Scans every route task, including those just written back, e.g. for a
                        // selected line with U_LineNum 3 and tasks whose MainOrderLineNo are 3, 1,
                        // 3, two rows with RowNo 1 and 2 are shown.
                        for (int n = 0, len = maintenanceOrder.RouteTasks.Count; n < len; n++)
                        {
                            maintenanceOrder.RouteTasks.SetCurrentLine(n);
                            if (maintenanceOrder.RouteTasks.U_MainOrderLineNo == routeMaintenanceOrderLineNumber)
                            {
                                rows.Add(1);
                                int row = rows.Count - 1;
                                dataTable.SetValue("RowNo", row, row + 1);
                                dataTable.SetValue("MainLineNo", row, maintenanceOrder.RouteTasks.U_MainOrderLineNo);
                                dataTable.SetValue("TaskLineNo", row, maintenanceOrder.RouteTasks.U_LineNum);
                                dataTable.SetValue("Sequence", row, maintenanceOrder.RouteTasks.U_Sequence);
                                dataTable.SetValue("TaskCode", row, maintenanceOrder.RouteTasks.U_TaskCode);
                                dataTable.SetValue("TaskName", row, maintenanceOrder.RouteTasks.U_TaskName);
                                dataTable.SetValue("Trade", row, maintenanceOrder.RouteTasks.U_Trade);
                                dataTable.SetValue("EstDur", row, MaintenanceOrderTools.ConvertTimeSpanAsString(maintenanceOrder.RouteTasks.U_EstimatedDuration));
                                dataTable.SetValue("PeopleReq", row, maintenanceOrder.RouteTasks.U_PeopleRequired);
                                dataTable.SetValue("Done", row, maintenanceOrder.RouteTasks.U_Done == YesNoType.ntYes ? "Y" : "N");
                            }
                        }

                        //Finally add empty row
                        string lastTaskCode = string.Empty;

                        // Stays empty when no task matched, which also allows the spare row.
                        if(rows.Count > 0)
                        { lastTaskCode = dataTable.GetValue("TaskCode", rows.Count - 1); }

                        // A route line without a code gets no spare row, and none is added while
                        // the last row still lacks a task code.
                        if ((rows.Count == 0 || !string.IsNullOrEmpty(lastTaskCode)) && !string.IsNullOrEmpty(routeMaintenanceOrderCode))
                        {
                            // The spare row shows the selected route line, which input typed into
                            // it is written back to (the line itself stays empty until then; one is
                            // added after a found order's lines, or where it has none).
                            maintenanceOrder.RouteTasks.SetCurrentLine(maintenanceOrder.RouteTasks.Count-1);
                            // An unfilled last line is reused rather than a new one appended, so
                            // repeated calls do not pile up blank lines.
                            if (maintenanceOrder.RouteTasks.Count == 0 || maintenanceOrder.RouteTasks.IsRowFilled()) maintenanceOrder.RouteTasks.Add();
                            rows.Add(1);
                            int row = rows.Count - 1;
                            // The spare row gets only the line numbers that link it to a route
                            // task; it has no RowNo or task data.
                            dataTable.SetValue("TaskLineNo", row, maintenanceOrder.RouteTasks.U_LineNum);
                            dataTable.SetValue("MainLineNo", row, routeMaintenanceOrderLineNumber);
                        }


                    }
                    else
                    {
                        // A separate object, so loading the referenced order leaves the form's own
                        // order untouched.
                        var maintenanceOrderTMP = (IMaintenanceOrder)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                        // The lookup counts as found only when GetByKey returns 0; an empty order
                        // number or a failed lookup leaves the grid empty.
                        if (!string.IsNullOrWhiteSpace(routeMaintenanceOrderNumber) && maintenanceOrderTMP.GetByKey(routeMaintenanceOrderNumber) == 0)
                        {
                            for (int n = 0, count = maintenanceOrderTMP.Tasks.Count; n < count; n++)
                            {
                                maintenanceOrderTMP.Tasks.SetCurrentLine(n);
                                rows.Add(1);
                                int row = rows.Count - 1;
                                dataTable.SetValue("RowNo", row, row + 1);
                                // MainLineNo -1 keeps the row from being written back into the route line.
                                dataTable.SetValue("MainLineNo", row, -1);
                                dataTable.SetValue("TaskLineNo", row, maintenanceOrderTMP.Tasks.U_LineNum);
                                dataTable.SetValue("Sequence", row, maintenanceOrderTMP.Tasks.U_Sequence);
                                dataTable.SetValue("TaskCode", row, maintenanceOrderTMP.Tasks.U_TaskCode);
                                dataTable.SetValue("TaskName", row, maintenanceOrderTMP.Tasks.U_TaskName);
                                dataTable.SetValue("Trade", row, maintenanceOrderTMP.Tasks.U_Trade);
                                dataTable.SetValue("EstDur", row, MaintenanceOrderTools.ConvertTimeSpanAsString(maintenanceOrderTMP.Tasks.U_EstimatedDuration));
                                dataTable.SetValue("PeopleReq", row, maintenanceOrderTMP.Tasks.U_PeopleRequired);
                                dataTable.SetValue("Done", row, maintenanceOrderTMP.Tasks.U_Done == YesNoType.ntYes ? "Y" : "N");
                            }
                        }
                    }
                    // Pushes the table into the matrix, which then shows either the selected
                    // line's tasks with a spare row or the copied read-only rows.
                    matrix.LoadFromDataSourceEx(false);

                    //Load to form header level
                    maintenanceOrder.LoadToForm(form);
                }
                finally
                {
                    // Wrappers are released in reverse order of acquisition; the form itself is
                    // not released here.
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    // Unfreezing last lets the form redraw once, after all changes have been made.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Rethrows the original exception unchanged after the finally has released the
                // objects and unfrozen the form.
                throw;
            }
        }
    }
}
