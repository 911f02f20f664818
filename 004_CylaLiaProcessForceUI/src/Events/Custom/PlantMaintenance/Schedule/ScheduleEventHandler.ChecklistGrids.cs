/*
 * Fills three detail matrices on the schedule form from the schedule data the form currently
 * holds. Each method clears a form DataTable and rebuilds a schedule document from the form with
 * LoadFromForm. It then selects a parent line and copies every child line whose link field equals
 * that parent's line number into the table, and reloads the matrix from it. The route checklist
 * grid depends on the route tasks grid: it reads the task line number from the "RouteTasks"
 * DataTable, so that table must already hold the tasks for the selected template. Every COM
 * wrapper taken from the form is released in a finally block, including on the early return.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    internal partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Shows the checklist lines of one task, where rowNo is the zero-based position of the
        /// task in the schedule's Tasks collection.
        /// </summary>
        private void LoadChecklist(Form form, int rowNo)
        {
            Items items = form.Items;
            Item item = items.Item("CheckMtx");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Checklist");
            DataRows rows = dataTable.Rows;
            try
            {
                // Clearing comes first, so every path, including the early return below, starts
                // from an empty table and no lines from a previously selected task remain.
                rows.Clear();
                // A negative rowNo means no task is selected; the matrix is reloaded from the now
                // empty table, so it shows no lines.
                if (rowNo < 0)
                {
                    matrix.LoadFromDataSourceEx(false);
                    return;
                }
                // A new document is built on each call and filled from the form, so the grid
                // reflects what the form holds at this moment.
                ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.PFM_ScheduleSetup);
                schedule.LoadFromForm(form);
                // The position selects the task, but the link to checklists uses the task's stored
                // U_LineNum, not its position.
                schedule.Tasks.SetCurrentLine(rowNo);
                int taskLineNum = schedule.Tasks.U_LineNum;
                int checklistCnt = schedule.Checklists.Count;
                // All checklist lines of the whole schedule are scanned; only those whose
                // U_TaskLineNum equals the task's line number are copied, and none matching leaves
                // the grid empty.
                for (int i = 0; i < checklistCnt; ++i)
                {
                    schedule.Checklists.SetCurrentLine(i);
                    if (schedule.Checklists.U_TaskLineNum == taskLineNum)
                    {
                        rows.Add();
                        int idx = rows.Count - 1;
                        dataTable.SetValue("RowNo", idx, idx + 1);
                        dataTable.SetValue("CheckCode", idx, schedule.Checklists.U_CheckCode);
                        dataTable.SetValue("CheckScope", idx, schedule.Checklists.U_CheckScope);
                        dataTable.SetValue("Type", idx, CheckpointTypeConverter.Convert(schedule.Checklists.U_Type));
                        // Yes becomes "Y" and any other YesNoType value becomes "N"; the same
                        // mapping is used for Done and FollowUp.
                        dataTable.SetValue("Required", idx, schedule.Checklists.U_RequiredEntry == YesNoType.Yes ? "Y" : "N");
                        dataTable.SetValue("Done", idx, schedule.Checklists.U_Done == YesNoType.Yes ? "Y" : "N");
                        dataTable.SetValue("MeterType", idx, schedule.Checklists.U_MeterType);
                        dataTable.SetValue("Findings", idx, schedule.Checklists.U_Findings);
                        dataTable.SetValue("MICode", idx, schedule.Checklists.U_MICode);
                        dataTable.SetValue("FollowUp", idx, schedule.Checklists.U_FollowUp == YesNoType.Yes ? "Y" : "N");
                        dataTable.SetValue("SrcFollUp", idx, FollowUpSourceConverter.Convert(schedule.Checklists.U_SourceFollowUp));
                        dataTable.SetValue("MemoFollUp", idx, schedule.Checklists.U_MemoFollowUp);
                        dataTable.SetValue("Remarks", idx, schedule.Checklists.U_Remarks);
                    }
                }
                // Pushes the filled table into the matrix; nothing shows in the grid until this
                // runs.
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Wrappers are released in roughly the reverse order in which they were obtained,
                // whether the method returns early, finishes or throws.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
        /// <summary>
        /// Shows the tasks of one route template, where rowNo is the template's position in
        /// RouteTemplates and tasks are linked to it by U_TemplateLineNo.
        /// </summary>
        private void LoadRouteTasks(Form form, int rowNo)
        {
            Items items = form.Items;
            Item item = items.Item("RouteTasks");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("RouteTasks");
            DataRows rows = dataTable.Rows;
            try
            {
                rows.Clear();
                // As in LoadChecklist, no selected template leaves an empty matrix.
                if (rowNo < 0)
                {
                    matrix.LoadFromDataSourceEx(false);
                    return;
                }
                ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.PFM_ScheduleSetup);
                schedule.LoadFromForm(form);
                schedule.RouteTemplates.SetCurrentLine(rowNo);
                int templateLineNo = schedule.RouteTemplates.U_LineNum;
                int tasksCnt = schedule.RouteTasks.Count;
                for (int i = 0; i < tasksCnt; ++i)
                {
                    schedule.RouteTasks.SetCurrentLine(i);
                    if (schedule.RouteTasks.U_TemplateLineNo == templateLineNo)
                    {
                        rows.Add();
                        int idx = rows.Count - 1;
                        dataTable.SetValue("RowNo", idx, idx + 1);
                        // The task's own line number is kept in a column so LoadRouteChecklist can
                        // find the task's checklists from a grid row.
                        dataTable.SetValue("TaskLineNo", idx, schedule.RouteTasks.U_LineNum);
                        dataTable.SetValue("TaskCode", idx, schedule.RouteTasks.U_TaskCode);
                        dataTable.SetValue("TaskName", idx, schedule.RouteTasks.U_TaskName);
                        dataTable.SetValue("Trade", idx, schedule.RouteTasks.U_Trade);
                        // The duration is turned into text by MaintenanceOrderTools before it is
                        // stored in the table.
                        dataTable.SetValue("EstDur", idx, MaintenanceOrderTools.ConvertTimeSpanAsString(schedule.RouteTasks.U_EstimatedDuration));
                        dataTable.SetValue("PeopleReq", idx, schedule.RouteTasks.U_PeopleRequired);
                    }
                }
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
        /// <summary>
        /// Shows the checklist lines of one route task, where rowNo indexes the "RouteTasks"
        /// DataTable, not the schedule's RouteTasks collection.
        /// </summary>
        private void LoadRouteChecklist(Form form, int rowNo)
        {
            Items items = form.Items;
            Item item = items.Item("RouteCheck");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("RouteCheck");
            DataRows rows = dataTable.Rows;
            // The tasks table holds only the filtered tasks of the selected template, so its row
            // positions differ from positions in the document.
            DataTable dataTable2 = dataTables.Item("RouteTasks");
            DataRows rows2 = dataTable2.Rows;
            try
            {
                rows.Clear();
                if (rowNo < 0)
                {
                    matrix.LoadFromDataSourceEx(false);
                    return;
                }
                ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.PFM_ScheduleSetup);
                schedule.LoadFromForm(form);
                // Example: if the template's tasks sit at document positions 3 and 7, they are
                // grid rows 0 and 1, and rowNo 1 yields the U_LineNum of the task at position 7.
                int taskLineNo = Convert.ToInt32(dataTable2.GetValue("TaskLineNo", rowNo));
                int checklistCnt = schedule.RouteChecklists.Count;
                for (int i = 0; i < checklistCnt; ++i)
                {
                    schedule.RouteChecklists.SetCurrentLine(i);
                    // Matching is on U_RouteTaskLineNum, the route checklist's link to a route
                    // task line.
                    if (schedule.RouteChecklists.U_RouteTaskLineNum == taskLineNo)
                    {
                        rows.Add();
                        int idx = rows.Count - 1;
                        dataTable.SetValue("RowNo", idx, idx + 1);
                        dataTable.SetValue("CheckCode", idx, schedule.RouteChecklists.U_CheckCode);
                        dataTable.SetValue("CheckScope", idx, schedule.RouteChecklists.U_CheckScope);
                        dataTable.SetValue("Type", idx, CheckpointTypeConverter.Convert(schedule.RouteChecklists.U_Type));
                        // This table names the required-entry column "ReqEntry", while the task
                        // checklist table uses "Required".
                        dataTable.SetValue("ReqEntry", idx, schedule.RouteChecklists.U_RequiredEntry == YesNoType.Yes ? "Y" : "N");
                        dataTable.SetValue("Done", idx, schedule.RouteChecklists.U_Done == YesNoType.Yes ? "Y" : "N");
                        dataTable.SetValue("MeterType", idx, schedule.RouteChecklists.U_MeterType);
                        dataTable.SetValue("Findings", idx, schedule.RouteChecklists.U_Findings);
                        dataTable.SetValue("MICode", idx, schedule.RouteChecklists.U_MICode);
                        dataTable.SetValue("FollowUp", idx, schedule.RouteChecklists.U_FollowUp == YesNoType.Yes ? "Y" : "N");
                        dataTable.SetValue("SrcFollUp", idx, FollowUpSourceConverter.Convert(schedule.RouteChecklists.U_SourceFollowUp));
                        dataTable.SetValue("MemoFollUp", idx, schedule.RouteChecklists.U_MemoFollowUp);
                        dataTable.SetValue("Remarks", idx, schedule.RouteChecklists.U_Remarks);
                    }
                }
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                // The second table and its rows are released here as well, together with the
                // wrappers of the checklist grid.
                Memory.ReleaseComObject(rows2);
                Memory.ReleaseComObject(dataTable2);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
