/*
 * Keeps the route checklist matrix on a maintenance order template form in step with the
 * document's route checklist lines whenever a route task row is selected. LoadRouteChecklist first
 * pulls the matrix contents back into the "RouteCheck" data table. It then builds the template
 * document from the form and writes the edited rows back onto the checklist lines of the task the
 * table was showing. Next it clears the table, refills it with the checklists of the newly
 * selected task, and appends a blank entry row when needed. Finally it reloads the matrix and
 * pushes the document back onto the form, releasing the COM wrappers it fetched in the finally
 * block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using System;
using System.Collections.Generic;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    internal partial class MaintenanceOrderTemplateUITools
    {
        /// <summary>
        /// routeTaskUdoRowNum is the row index handed to RouteTasks.SetCurrentLine, and a negative
        /// value just empties the matrix. With loadFromMatrix false the matrix is not flushed, so
        /// the data table stays empty, the merge of edited rows is skipped, and only the refill
        /// from the document runs.
        /// </summary>
        internal static void LoadRouteChecklist(SAPbouiCOM.Form form, int routeTaskUdoRowNum, bool loadFromMatrix = true)
        {
            // Paired with Freeze(false) at the end of the finally block, so the form does not
            // repaint while rows are cleared, merged and reloaded.
            form.Freeze(true);

            SAPbouiCOM.Items frmItems = form.Items;
            SAPbouiCOM.Item itemTmp = frmItems.Item("RouteCheck");
            SAPbouiCOM.Matrix routeCheckMatrix = itemTmp.Specific as SAPbouiCOM.Matrix;

            SAPbouiCOM.DataSource frmDataSources = form.DataSources;
            SAPbouiCOM.DataTables frmDataTables = frmDataSources.DataTables;
            SAPbouiCOM.DataTable dataTable = frmDataTables.Item("RouteCheck");
            SAPbouiCOM.DataRows dataTableRows = dataTable.Rows;
            SAPbouiCOM.UserDataSources frmUserDataSources = frmDataSources.UserDataSources;
            // RTskSelRow stores the selected route task row index on the form, and it is written
            // even when the index is negative.
            SAPbouiCOM.UserDataSource frmUserDataSource = frmUserDataSources.Item("RTskSelRow");
            try
            {
                frmUserDataSource.ValueEx = routeTaskUdoRowNum.ToString();
                // The table is cleared before FlushToDataSource, so afterwards it holds exactly
                // the rows the matrix showed and nothing left over from earlier loads.
                dataTableRows.Clear();

                // Example: routeTaskUdoRowNum = -1 loads the now-empty table into the matrix and
                // returns, and the finally block still releases objects and unfreezes.
                if (routeTaskUdoRowNum < 0)
                {
                    routeCheckMatrix.LoadFromDataSourceEx(false);

                    return;
                }

                if (loadFromMatrix)
                {
                    routeCheckMatrix.FlushToDataSource();
                }

                // The document starts empty and is filled from the form's data sources, with
                // loadFromMatrix passed through to decide how the form is read.
                IMaintenanceOrderTemplate maintenanceOrderTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);

                maintenanceOrderTemplate.LoadFromForm(form, loadFromMatrix);

                (maintenanceOrderTemplate as API.Documents.PlantMaintenance.MaintenanceOrderTemplate.MaintenanceOrderTemplate).UpdateChecklistDataSources(true);

                // The task's U_LineNum, not its row index, is what checklist lines reference
                // through U_RouteTaskLineNum, so it is the key used for every match below.
                maintenanceOrderTemplate.RouteTasks.SetCurrentLine(routeTaskUdoRowNum);
                int routeTaskLineNum = maintenanceOrderTemplate.RouteTasks.U_LineNum;
                string routeTaskCode = maintenanceOrderTemplate.RouteTasks.U_TaskCode;

                // The table can only have rows here if the flush brought matrix rows back into it.
                if (dataTableRows.Count > 0)
                {
                    // The first row's TaskLineNo names the task the matrix was showing before this
                    // call, since the refill below writes the same task line number on every row.
                    int dtRouteTaskLineNum = dataTable.GetValue("TaskLineNo", 0);

                    // When a different task is now selected, the matrix is cleared so rows of the
                    // previous task are not left on screen.
                    if (dtRouteTaskLineNum != routeTaskLineNum)
                    {
                        routeCheckMatrix.Clear();
                    }

                    // A TaskLineNo of -1 means the rows belong to no task, so nothing is merged
                    // back into the document.
                    if (dtRouteTaskLineNum != -1)
                    {
                        int checklistCount = maintenanceOrderTemplate.RouteChecklists.Count;
                        // Maps checklist U_LineNum to its index in RouteChecklists, for lines of
                        // the previous task only; Dictionary.Add throws if two such lines share a
                        // line number.
                        var systemChecklistsRowNums = new Dictionary<int, int>();
                        for (int i = checklistCount - 1; i >= 0; i--)
                        {

                            maintenanceOrderTemplate.RouteChecklists.SetCurrentLine(i);
                            if (maintenanceOrderTemplate.RouteChecklists.U_RouteTaskLineNum == dtRouteTaskLineNum)
                            {
                                systemChecklistsRowNums.Add(maintenanceOrderTemplate.RouteChecklists.U_LineNum, i);
                            }
                        }
                        int rowCount = dataTableRows.Count;
                        for (int i = 0; i < rowCount; i++)
                        {
                            int routeChecklistLineNum = -1;
                            int currentLine = -1;
                            var lineNoTmp = dataTable.GetValue("LineNo", i);
                            // Rows whose LineNo is 0 are skipped and never written into the
                            // document.
                            if (!(lineNoTmp == 0))
                            {
                                routeChecklistLineNum = lineNoTmp;
                                bool systemChecklist = systemChecklistsRowNums.TryGetValue(routeChecklistLineNum, out currentLine);

                                if (!systemChecklist)
                                {
                                    currentLine = maintenanceOrderTemplate.RouteChecklists.Count - 1;
                                }

                                maintenanceOrderTemplate.RouteChecklists.SetCurrentLine(currentLine);

                                RouteChecklist routeChecklist = maintenanceOrderTemplate.RouteChecklists as RouteChecklist;
                                // The line is tied to the previous task's line number, which keeps
                                // new lines attached to the task whose matrix they came from.
                                routeChecklist.U_RouteTaskLineNum = dtRouteTaskLineNum;
                                routeChecklist.U_Sequence = dataTable.GetValue("Sequence", i);
                                routeChecklist.U_CheckCode = dataTable.GetValue("CheckCode", i);
                                routeChecklist.U_CheckScope = dataTable.GetValue("CheckScope", i);

                                var typeTmp = dataTable.GetValue("Type", i);
                                // The table holds the converter's string form, and the refill
                                // below converts the enum back with the same converter.
                                routeChecklist.U_Type = CheckpointTypeConverter.Convert(typeTmp);

                                var reqEntryTmp = dataTable.GetValue("ReqEntry", i);
                                // Only the exact string "Y" gives Yes; an empty or any other value
                                // gives No. The same rule applies to Done and FollowUp.
                                routeChecklist.U_RequiredEntry = reqEntryTmp == "Y" ?
                                    API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;

                                var doneTmp = dataTable.GetValue("Done", i);
                                routeChecklist.U_Done = doneTmp == "Y" ?
                                    API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;

                                routeChecklist.U_MeterType = dataTable.GetValue("MeterType", i);

                                routeChecklist.U_Aspect = dataTable.GetValue("Aspect", i);
                                routeChecklist.U_AspectDescription = dataTable.GetValue("AspectDescription", i);
                                routeChecklist.U_PointType = dataTable.GetValue("PointType", i);
                                routeChecklist.U_PointTypeDescription = dataTable.GetValue("PointTypeDescription", i);

                                routeChecklist.U_Findings = dataTable.GetValue("Findings", i);

                                routeChecklist.U_MICode = dataTable.GetValue("MICode", i);
                                var followUpTmp = dataTable.GetValue("FollowUp", i);
                                routeChecklist.U_FollowUp = followUpTmp == "Y" ?
                                    API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;
                                // GetValue's result is turned into a string with ToString before
                                // it reaches the converter.
                                routeChecklist.U_SourceFollowUp = FollowUpSourceConverter
                                    .Convert(dataTable.GetValue("SrcFollUp", i).ToString());
                                routeChecklist.U_MemoFollowUp = dataTable.GetValue("MemoFollUp", i);
                                routeChecklist.U_Remarks = dataTable.GetValue("Remarks", i);
                                routeChecklist.U_TemplateMO = dataTable.GetValue("TemplateMO", i);
                                routeChecklist.U_MainOrderStatus = MaintenanceOrderStatusConverter
                                    .Convert(dataTable.GetValue("StatusMO", i).ToString());

                                routeChecklist.U_MainOrderPriority = dataTable.GetValue("PriorityMO", i);
                                // Matched lines are updated in place, and only unmatched rows call
                                // Add, which commits the line that was just filled.
                                if (!systemChecklist)
                                {
                                    maintenanceOrderTemplate.RouteChecklists.Add();
                                }
                            }
                        }
                    }
                    // Cleared because the table is rebuilt entirely from the document below,
                    // including the lines that were just merged.
                    dataTableRows.Clear();
                }

                int checklistNum = maintenanceOrderTemplate.RouteChecklists.Count;
                // Rows are emitted in collection order for every checklist line whose
                // U_RouteTaskLineNum equals the selected task's line number.
                for (int i = 0; i < checklistNum; i++)
                {
                    maintenanceOrderTemplate.RouteChecklists.SetCurrentLine(i);
                    if (maintenanceOrderTemplate.RouteChecklists.U_RouteTaskLineNum == routeTaskLineNum)
                    {
                        dataTableRows.Add();
                        int dtCurrentLine = dataTableRows.Count - 1;

                        // RowNo is 1-based, so the third row (dtCurrentLine 2) gets RowNo 3.
                        dataTable.SetValue("RowNo", dtCurrentLine, dtCurrentLine + 1);

                        dataTable.SetValue("LineNo", dtCurrentLine
                            , maintenanceOrderTemplate.RouteChecklists.U_LineNum);

                        dataTable.SetValue("TaskLineNo", dtCurrentLine
                            , maintenanceOrderTemplate.RouteChecklists.U_RouteTaskLineNum);

                        dataTable.SetValue("Sequence", dtCurrentLine
                            , maintenanceOrderTemplate.RouteChecklists.U_Sequence);

                        dataTable.SetValue("CheckCode", dtCurrentLine
                           , maintenanceOrderTemplate.RouteChecklists.U_CheckCode);

                        dataTable.SetValue("CheckScope", dtCurrentLine
                           , maintenanceOrderTemplate.RouteChecklists.U_CheckScope);

                        dataTable.SetValue("Type", dtCurrentLine
                           , CheckpointTypeConverter.Convert(maintenanceOrderTemplate.RouteChecklists.U_Type));

                        dataTable.SetValue("ReqEntry", dtCurrentLine
                           , maintenanceOrderTemplate.RouteChecklists.U_RequiredEntry == API.Enumerators.YesNoType.Yes ? "Y" : "N");

                        dataTable.SetValue("Done", dtCurrentLine
                           , maintenanceOrderTemplate.RouteChecklists.U_Done == API.Enumerators.YesNoType.Yes ? "Y" : "N");

                        dataTable.SetValue("MeterType", dtCurrentLine
                           , maintenanceOrderTemplate.RouteChecklists.U_MeterType);

                        var entryTypeTmp = "";
                        var physMICodeTmp = "";
                        // Any exception while reading or converting the entry type or physical MI
                        // code is swallowed, and both cells are then written as empty strings.
                        try
                        {
                            // Entry type and physical MI code are filled only for physical meter
                            // reading checkpoints; every other type gets empty cells.
                            if (maintenanceOrderTemplate.RouteChecklists.U_Type == CheckpointType.PhysicalMeterReading)
                            {
                                entryTypeTmp = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryTypeConverter
                                    .Convert(maintenanceOrderTemplate.RouteChecklists.DS_EntryType);
                                physMICodeTmp = maintenanceOrderTemplate.RouteChecklists.DS_PhysicalMICode;
                            }
                        }
                        catch (Exception) { }
                        dataTable.SetValue("EntryType", dtCurrentLine, entryTypeTmp);
                        dataTable.SetValue("PhsMICode", dtCurrentLine, physMICodeTmp);

                        var aspectTmp = "";
                        var aspectDescriptionTmp = "";
                        var pointTypeTmp = "";
                        var pointTypeDescriptionTmp = "";

                        // Aspect and point type values reach the table only for Observation
                        // checkpoints; other types get empty strings in these four columns.
                        if (maintenanceOrderTemplate.RouteChecklists.U_Type == CheckpointType.Observation)
                        {
                            aspectTmp = maintenanceOrderTemplate.RouteChecklists.U_Aspect;
                            aspectDescriptionTmp = maintenanceOrderTemplate.RouteChecklists.U_AspectDescription;
                            pointTypeTmp = maintenanceOrderTemplate.RouteChecklists.U_PointType;
                            pointTypeDescriptionTmp = maintenanceOrderTemplate.RouteChecklists.U_PointTypeDescription;
                        }

                        dataTable.SetValue("Aspect", dtCurrentLine, aspectTmp);
                        dataTable.SetValue("AspectDescription", dtCurrentLine, aspectDescriptionTmp);
                        dataTable.SetValue("PointType", dtCurrentLine, pointTypeTmp);
                        dataTable.SetValue("PointTypeDescription", dtCurrentLine, pointTypeDescriptionTmp);

                        dataTable.SetValue("Findings", dtCurrentLine
                            , maintenanceOrderTemplate.RouteChecklists.U_Findings);

                        dataTable.SetValue("MICode", dtCurrentLine
                            , maintenanceOrderTemplate.RouteChecklists.U_MICode);

                        dataTable.SetValue("FollowUp", dtCurrentLine
                           , maintenanceOrderTemplate.RouteChecklists.U_FollowUp == API.Enumerators.YesNoType.Yes ? "Y" : "N");

                        dataTable.SetValue("SrcFollUp", dtCurrentLine
                           , FollowUpSourceConverter.Convert(maintenanceOrderTemplate.RouteChecklists.U_SourceFollowUp));

                        dataTable.SetValue("MemoFollUp", dtCurrentLine
                           , maintenanceOrderTemplate.RouteChecklists.U_MemoFollowUp);

                        dataTable.SetValue("Remarks", dtCurrentLine
                           , maintenanceOrderTemplate.RouteChecklists.U_Remarks);

                        dataTable.SetValue("TemplateMO", dtCurrentLine
                           , maintenanceOrderTemplate.RouteChecklists.U_TemplateMO);

                        dataTable.SetValue("StatusMO", dtCurrentLine
                           , MaintenanceOrderStatusConverter.Convert(maintenanceOrderTemplate.RouteChecklists.U_MainOrderStatus));

                        dataTable.SetValue("PriorityMO", dtCurrentLine
                           , maintenanceOrderTemplate.RouteChecklists.U_MainOrderPriority);
                    }
                }

                // The collection is positioned on its last line before the entry-line step below.
                maintenanceOrderTemplate.RouteChecklists.SetCurrentLine(maintenanceOrderTemplate.RouteChecklists.Count - 1);
                string lastCheckCode = "";
                if (dataTableRows.Count > 0)
                {
                    lastCheckCode = dataTable.GetValue("CheckCode", dataTableRows.Count - 1);
                }

                // A new entry row is appended only when the table is empty or its last row already
                // has a check code. This leaves at most one trailing row without a code, and none
                // at all when the task has no code.
                if (dataTableRows.Count == 0 || !String.IsNullOrEmpty(lastCheckCode))
                {
                    if (!String.IsNullOrEmpty(routeTaskCode))
                    {
                        SetEntryLine(maintenanceOrderTemplate.RouteChecklists);
                        maintenanceOrderTemplate.RouteChecklists.U_RouteTaskLineNum = routeTaskLineNum;
                        // Only LineNo and TaskLineNo are set on this row; the other columns keep
                        // the defaults a new DataTable row gets.
                        dataTableRows.Add();

                        int dtCurrentLine = dataTableRows.Count - 1;

                        dataTable.SetValue("LineNo", dtCurrentLine
                            , maintenanceOrderTemplate.RouteChecklists.U_LineNum);
                        dataTable.SetValue("TaskLineNo", dtCurrentLine
                            , maintenanceOrderTemplate.RouteChecklists.U_RouteTaskLineNum);
                    }
                }

                // The matrix is reloaded only after the table is complete, so it shows the merged
                // lines plus any entry row.
                routeCheckMatrix.LoadFromDataSourceEx(false);

                // The document, now holding the merged checklist lines, is written back to the
                // form.
                maintenanceOrderTemplate.LoadToForm(form);
                // Column access is set after the matrix is loaded and is given the refilled table.
                SetColumnsAccessOnRouteCheckpointListMatrix(form, dataTable);
            }
            finally
            {

                // These COM objects are released roughly in the reverse order they were obtained;
                // the form itself is not released here.
                Memory.ReleaseComObject(frmUserDataSource);
                Memory.ReleaseComObject(frmUserDataSources);
                Memory.ReleaseComObject(dataTableRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(frmDataTables);
                Memory.ReleaseComObject(frmDataSources);
                Memory.ReleaseComObject(routeCheckMatrix);
                Memory.ReleaseComObject(itemTmp);
                Memory.ReleaseComObject(frmItems);

                // Unfreezing comes last, so the form repaints once with the final state, including
                // after an exception or the early return.
                form.Freeze(false);
            }
        }
    }
}
