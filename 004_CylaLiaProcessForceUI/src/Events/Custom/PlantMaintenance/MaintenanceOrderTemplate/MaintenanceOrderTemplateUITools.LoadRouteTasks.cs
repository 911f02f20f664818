/*
 * Moves the route tasks of one maintenance order template line between the RouteTasks matrix and a
 * document read from the form. Edits shown in the matrix are first merged back into the document's
 * RouteTasks lines. The data table is then rebuilt from the tasks of the selected template line,
 * and a blank entry row may be appended. Finally the matrix is redrawn and the document is written
 * back to the form, with the form frozen throughout.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    internal partial class MaintenanceOrderTemplateUITools
    {
        /// <summary>
        /// templatesUdoRowNum is the index of the selected RouteTemplates line, and a negative
        /// value just empties the matrix. loadFromMatrix decides whether the rows now shown are
        /// flushed and merged into the document before it is redrawn.
        /// </summary>
        internal static void LoadRouteTasks(Form form, int templatesUdoRowNum, bool loadFromMatrix = true)
        {
            form.Freeze(true);
            var items = form.Items;
            var item = items.Item("RouteTasks");

            var matrix = item.Specific as Matrix;

            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("RouteTasks");
            var dataRows = dataTable.Rows;
            var userDataSources = dataSources.UserDataSources;
            var rowNumberSelectedOnOrdSelection = userDataSources.Item("ROrdSelRow");


            try
            {

                // The index is stored even when negative, so ROrdSelRow holds whatever the last
                // call received.
                rowNumberSelectedOnOrdSelection.ValueEx = (templatesUdoRowNum).ToString();
                // Clearing first means the negative path redraws an empty matrix, and otherwise
                // the table holds only what the flush below puts back.
                dataRows.Clear();
                if (templatesUdoRowNum < 0)
                {
                    matrix.LoadFromDataSourceEx(false);
                    // Returning here still runs the finally block, so the objects are released and
                    // the form is unfrozen.
                    return;
                }

                if (loadFromMatrix)
                {
                    // The flush refills the cleared table with the rows still on screen, which
                    // belong to the previously shown template line. Without it the table stays
                    // empty and the merge block is skipped.
                    matrix.FlushToDataSource();
                }

                IMaintenanceOrderTemplate order = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
                order.LoadFromForm(form, loadFromMatrix);
                // The selected template line's number and code decide which tasks are shown and
                // whether an entry row is added.
                order.RouteTemplates.SetCurrentLine(templatesUdoRowNum);
                var templateLineNum = order.RouteTemplates.U_LineNum;
                var templateTempalteCode = order.RouteTemplates.U_TemplateCode;


                if (dataRows.Count > 0)
                {
                    // Row 0 names the template line that the displayed rows were built for,
                    // because the rebuild below fills them all from one template line.
                    int templateUdoLineNumber = dataTable.GetValue("TemplateLineNo", 0);
                    if(templateUdoLineNumber != templateLineNum)
                    {
                        matrix.Clear();
                    }

                    if (templateUdoLineNumber != -1)
                    {
                        var templateTasksUdoLinesCount = order.RouteTasks.Count;
                        // Maps each task's U_LineNum to its index for tasks of the displayed
                        // template line. For example, matching tasks at indices 1 and 3 with line
                        // numbers 5 and 7 give {5:1, 7:3}. A repeated U_LineNum would make Add
                        // throw.
                        Dictionary<int, int> lineNumIdx = new Dictionary<int, int>();
                        for (int i = templateTasksUdoLinesCount - 1; i >= 0; i--)
                        {
                            order.RouteTasks.SetCurrentLine(i);
                            if (order.RouteTasks.U_TemplateLineNo == templateUdoLineNumber)
                                lineNumIdx.Add(order.RouteTasks.U_LineNum, i);
                        }

                        for (int dataCount = dataRows.Count, i = 0; i < dataCount; i++)
                        {
                            int line;
                            int taskUdoLineNumberFromMatrix;
                            dynamic taskLineNumberFromMatrixValue = dataTable.GetValue("TaskLineNo", i);
                            // Rows whose TaskLineNo is 0 are not merged.
                            if (taskLineNumberFromMatrixValue == 0)
                                continue;
                            else
                                taskUdoLineNumberFromMatrix = taskLineNumberFromMatrixValue;

                            bool found = lineNumIdx.TryGetValue(taskUdoLineNumberFromMatrix, out line);
                            if (!found)
                            {
                                // A task number not in the map is written into the last RouteTasks
                                // line.
                                line = order.RouteTasks.Count - 1;
                            }
                            order.RouteTasks.SetCurrentLine(line);
                            order.RouteTasks.U_TemplateLineNo = templateUdoLineNumber;
                            order.RouteTasks.U_Sequence = dataTable.GetValue("Sequence", i);
                            order.RouteTasks.U_TaskCode = dataTable.GetValue("TaskCode", i);
                            order.RouteTasks.U_TaskName = dataTable.GetValue("TaskName", i);
                            order.RouteTasks.U_Trade = dataTable.GetValue("Trade", i);
                            order.RouteTasks.U_EstimatedDuration = MaintenanceOrderTools.ConvertStringAsTimeSpan(dataTable.GetValue("EstDur", i));
                            order.RouteTasks.U_PeopleRequired = dataTable.GetValue("PeopleReq", i);
                            if (!found)
                            {
                                // Only a row written into that last line calls Add; matched rows
                                // update their existing line in place.
                                order.RouteTasks.Add();
                            }
                        }
                    }
                }
                // The rebuild keeps tasks whose U_TemplateLineNo equals the selected line's
                // number. RowNo is 1-based, so table index 0 shows RowNo 1.
                dataRows.Clear();
                for (int i = 0, count = order.RouteTasks.Count; i < count; i++)
                {
                    order.RouteTasks.SetCurrentLine(i);
                    if (order.RouteTasks.U_TemplateLineNo == templateLineNum)
                    {
                        dataRows.Add();
                        int lastRowIndex = dataRows.Count - 1;
                        dataTable.SetValue("RowNo", lastRowIndex, lastRowIndex + 1);
                        dataTable.SetValue("TemplateLineNo", lastRowIndex, order.RouteTasks.U_TemplateLineNo);
                        dataTable.SetValue("TaskLineNo", lastRowIndex, order.RouteTasks.U_LineNum);
                        dataTable.SetValue("Sequence", lastRowIndex, order.RouteTasks.U_Sequence);
                        dataTable.SetValue("TaskCode", lastRowIndex, order.RouteTasks.U_TaskCode);
                        dataTable.SetValue("TaskName", lastRowIndex, order.RouteTasks.U_TaskName);
                        dataTable.SetValue("Trade", lastRowIndex, order.RouteTasks.U_Trade);
                        dataTable.SetValue("EstDur", lastRowIndex, MaintenanceOrderTools.ConvertTimeSpanAsString(order.RouteTasks.U_EstimatedDuration));
                        dataTable.SetValue("PeopleReq", lastRowIndex, order.RouteTasks.U_PeopleRequired);
                    }
                }
                
                // Leaves the last task line current before the entry-row check.
                order.RouteTasks.SetCurrentLine(order.RouteTasks.Count - 1);


                string lastRowTaskCode = "";
                if (dataRows.Count > 0)
                {
                    lastRowTaskCode = dataTable.GetValue("TaskCode", dataRows.Count - 1);
                }
                // An entry row is added when no task is shown or the last shown row already has a
                // task code, and only if the template line has a template code.
                if ((dataRows.Count == 0) || (!string.IsNullOrEmpty(lastRowTaskCode)))
                {
                    if (!string.IsNullOrEmpty(templateTempalteCode))
                    {
                        // The selected template line keeps its number (a new one takes it now).
                        order.RouteTemplates.SetCurrentLine(templatesUdoRowNum);
                        templateLineNum = LineNumber(order.RouteTemplates);
                        SetEntryLine(order.RouteTasks);
                        order.RouteTasks.U_TemplateLineNo = templateLineNum;
                        // This table row gets only its task and template numbers, so it appears as
                        // an empty row ready for input.
                        dataRows.Add();
                        int lastRowIndex = dataRows.Count - 1;
                        dataTable.SetValue("TaskLineNo", lastRowIndex, order.RouteTasks.U_LineNum);
                        dataTable.SetValue("TemplateLineNo", lastRowIndex, order.RouteTasks.U_TemplateLineNo);
                    }
                }

                // The matrix is redrawn from the table, and then the document is written back to
                // the form, in that order.
                matrix.LoadFromDataSourceEx(false);
                order.LoadToForm(form);

            }
            finally
            {
                // The objects are released from the most recently fetched back to items.
                Memory.ReleaseComObject(rowNumberSelectedOnOrdSelection);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                // Unfreezing in finally keeps the form from staying frozen when the try block
                // throws or returns early.
                form.Freeze(false);
            }
        }
    }
}
