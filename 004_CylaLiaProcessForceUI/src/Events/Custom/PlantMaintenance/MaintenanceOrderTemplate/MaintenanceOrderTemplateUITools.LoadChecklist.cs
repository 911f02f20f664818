/*
 * Rebuilds the checklist matrix of a maintenance order template form for a chosen task line. The
 * matrix's current rows are flushed into the Checklist data table and loaded, with the form, into
 * a template document, so edits made under the previously shown task are written back into the
 * document's checklist lines. The table is then refilled with the checklist lines whose task line
 * number matches the chosen task, and a blank entry row is appended when needed. The matrix, the
 * form and the column access rules are then refreshed from the result. The form stays frozen
 * throughout, and the COM objects fetched at the start are released before it is unfrozen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using SAPbouiCOM;
using static CylaLia.Core.DI.Database.QueryManager;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.ErrorHandling;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    partial class MaintenanceOrderTemplateUITools
    {
        /// <summary>
        /// taskUdoRowNum is the task's row index in the document's task lines, or negative to show
        /// an empty checklist; loadFromMatrix decides whether the matrix's pending edits are
        /// flushed and passed to LoadFromForm before the document is built.
        /// </summary>
        internal static void LoadChecklist(SAPbouiCOM.Form form, int taskUdoRowNum, bool loadFromMatrix = true)
        {
            try
            {
                // Freezing stops the matrix from repainting on each row change; the finally block
                // unfreezes it on every exit path, including the early return for a negative row
                // and any exception.
                form.Freeze(true);
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item_Checklist = items.Item("CheckMtx");
                SAPbouiCOM.Matrix mtx_Checklist = item_Checklist.Specific as SAPbouiCOM.Matrix;

                SAPbouiCOM.DataSources dss = form.DataSources;
                SAPbouiCOM.DataTables dts = dss.DataTables;
                // The Checklist data table is the matrix's data source; the TskSelRow user data
                // source records which task row the matrix currently shows.
                SAPbouiCOM.DataTable dt_Checklists = dts.Item(eDataTables.Checklist.ToString());
                SAPbouiCOM.DataRows drs_Checklist = dt_Checklists.Rows;
                SAPbouiCOM.UserDataSources uds = dss.UserDataSources;
                SAPbouiCOM.UserDataSource udsTskSelRow = uds.Item(eUserDataSources.TskSelRow.ToString());

                try
                {
                    // The selected task row is stored before anything else, so it is recorded even
                    // when the early return below is taken.
                    udsTskSelRow.ValueEx = taskUdoRowNum.ToString();

                    // The rows are cleared first; with loadFromMatrix the flush below refills the
                    // table from what the matrix shows, which is still the checklist of the
                    // previously selected task.
                    drs_Checklist.Clear();


                    // A negative row means no task is selected: the cleared table is loaded into
                    // the matrix, leaving it empty.
                    if (taskUdoRowNum < 0)
                    {
                        mtx_Checklist.LoadFromDataSourceEx(false);
                        return;
                    }


                    if (loadFromMatrix)
                    {
                        // Copies the matrix cells, including unsaved edits, into the Checklist
                        // data table so the write-back loop below can read them.
                        mtx_Checklist.FlushToDataSource();
                    }


                    // The document is created with an empty key and filled from the form, so it
                    // holds the form's current, possibly unsaved state.
                    IMaintenanceOrderTemplate document = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
                    document.LoadFromForm(form, loadFromMatrix);



                    ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate.MaintenanceOrderTemplate)document).UpdateChecklistDataSources(false);
                    // Positions the task collection on the chosen row; its line number and code,
                    // read next, drive both the row filter and the blank-row step.
                    document.Tasks.SetCurrentLine(taskUdoRowNum);


                    int currTaskLineNum = document.Tasks.U_LineNum;
                    string currTaskCode = document.Tasks.U_TaskCode;


                    // Rows present here came from the flush, so they belong to the task shown
                    // before this call; this block writes them back into the document and then
                    // empties the table.
                    if (drs_Checklist.Count > 0)
                    {
                        // The first row's TaskLineNo identifies the task that all flushed rows
                        // belong to.
                        int checklistTaskLine = dt_Checklists.GetValue("TaskLineNo", 0);

                        // When a different task is being opened, the matrix is cleared so no rows
                        // of the old task stay displayed.
                        if (checklistTaskLine != currTaskLineNum)
                        {
                            mtx_Checklist.Clear();
                        }

                        // A TaskLineNo of -1 skips the write-back entirely; the table is still
                        // cleared afterwards.
                        if (checklistTaskLine != -1)
                        {
                            //Minor optimization:
                            var checklistCount = document.Checklists.Count;
                            // Maps checklist line number to collection index for that task's lines
                            // only, so each table row finds its line without a scan. E.g. lines at
                            // indexes 0 to 3 with task line numbers 1, 2, 1, 2 and line numbers
                            // 10, 11, 12, 13 give, for task 1, {12→2, 10→0}. Dictionary.Add throws
                            // if two lines of the task share a line number.
                            Dictionary<int, int> checklistLineNumberToIndex = new Dictionary<int, int>();
                            for (int i = checklistCount - 1; i >= 0; i--)
                            {

                                document.Checklists.SetCurrentLine(i);
                                if (document.Checklists.U_TaskLineNum != checklistTaskLine)
                                    continue;

                                checklistLineNumberToIndex.Add(document.Checklists.U_LineNum, i);
                            }

                            int count = drs_Checklist.Count;

                            for (int i = 0; i < count; i++)
                            {
                                int chklstLnNo = -1;
                                int rowIdx = -1;
                                dynamic lineNo = dt_Checklists.GetValue("LineNo", i);


                                // Rows with LineNo 0 have no document line behind them and are
                                // skipped.
                                if (lineNo == 0)
                                    continue;

                                chklstLnNo = (int)lineNo;
                                var result = checklistLineNumberToIndex.TryGetValue(chklstLnNo, out rowIdx);

                                // A row whose line number is not in the map is written into the
                                // document's last checklist line instead, and Add is called once
                                // its fields are set.
                                if (result == false)
                                {
                                    rowIdx = document.Checklists.Count - 1;
                                }

                                document.Checklists.SetCurrentLine(rowIdx);


                                //--- Set data
                                var checklist = document.Checklists as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate.Checklist;
                                // The owning task is taken from the first row rather than from
                                // each row, so every written-back row is tied to the same task.
                                checklist.U_TaskLineNum = checklistTaskLine;
                                checklist.U_Sequence = dt_Checklists.GetValue("Sequence", i);
                                checklist.U_CheckCode = dt_Checklists.GetValue("CheckCode", i);
                                checklist.U_CheckScope = dt_Checklists.GetValue("CheckScope", i);
                                dynamic cpChk = dt_Checklists.GetValue("Type", i);
                                // Type, Required, Done and FollowUp are kept as codes in the table
                                // and converted to the document's enumerations; for the Yes/No
                                // fields any value other than "Y" becomes tNO.
                                checklist.U_Type = (CheckpointType)CheckpointTypeConverter.Convert(cpChk);

                                dynamic reqEntry = dt_Checklists.GetValue("Required", i);
                                checklist.U_RequiredEntry = reqEntry == "Y" ? CylaLia.ProcessForce.API.Enumerators.YesNoType.tYES : CylaLia.ProcessForce.API.Enumerators.YesNoType.tNO;


                                dynamic done = dt_Checklists.GetValue("Done", i);
                                checklist.U_Done = done == "Y" ? CylaLia.ProcessForce.API.Enumerators.YesNoType.tYES : CylaLia.ProcessForce.API.Enumerators.YesNoType.tNO;


                                checklist.U_MeterType = dt_Checklists.GetValue("MeterType", i);


                                #region Inspection
                                checklist.U_Aspect = dt_Checklists.GetValue("Aspect", i);
                                checklist.U_AspectDescription = dt_Checklists.GetValue("AspectDescription", i);
                                checklist.U_PointType = dt_Checklists.GetValue("PointType", i);
                                checklist.U_PointTypeDescription = dt_Checklists.GetValue("PointTypeDescription", i);
                                #endregion


                                #region Extra Data
                                checklist.U_Findings = dt_Checklists.GetValue("Findings", i);
                                checklist.U_MICode = dt_Checklists.GetValue("MICode", i);


                                dynamic sourceFollowUp = dt_Checklists.GetValue("FollowUp", i);
                                checklist.U_FollowUp = (sourceFollowUp == "Y") ? CylaLia.ProcessForce.API.Enumerators.YesNoType.tYES : CylaLia.ProcessForce.API.Enumerators.YesNoType.tNO;
                                checklist.U_SourceFollowUp = (FollowUpSource)FollowUpSourceConverter.Convert(dt_Checklists.GetValue("SrcFollUp", i).ToString());
                                checklist.U_MemoFollowUp = dt_Checklists.GetValue("MemoFollUp", i);

                                checklist.U_Remarks = dt_Checklists.GetValue("Remarks", i);

                                checklist.U_TemplateMO = dt_Checklists.GetValue("TemplateMO", i);
                                checklist.U_MainOrderStatus = MaintenanceOrderStatusConverter.Convert(dt_Checklists.GetValue("StatusMO", i));
                                checklist.U_MainOrderPriority = dt_Checklists.GetValue("PriorityMO", i);

                                // Only unmapped rows call Add, after their data has been written
                                // to the current line.
                                if (!result)
                                {
                                    document.Checklists.Add();
                                }
                                #endregion



                            }

                        }

                        // Empties the table so only rows of the chosen task are added below.
                        drs_Checklist.Clear();
                    }


                    var checklistsCnt = document.Checklists.Count;

                    // Refills the table from every document checklist line owned by the chosen
                    // task, in collection order, so lines written back above appear with their new
                    // values.
                    for (int i = 0; i < checklistsCnt; i++)
                    {
                        document.Checklists.SetCurrentLine(i);

                        if (document.Checklists.U_TaskLineNum != currTaskLineNum)
                            continue;


                        drs_Checklist.Add();
                        // RowNo is 1-based: the third row added has rowIdx 2 and RowNo 3.
                        var rowIdx = drs_Checklist.Count - 1;


                        dt_Checklists.SetValue("RowNo", rowIdx, rowIdx + 1);
                        dt_Checklists.SetValue("LineNo", rowIdx, document.Checklists.U_LineNum);
                        dt_Checklists.SetValue("TaskLineNo", rowIdx, document.Checklists.U_TaskLineNum);
                        dt_Checklists.SetValue("Sequence", rowIdx, document.Checklists.U_Sequence);
                        dt_Checklists.SetValue("CheckCode", rowIdx, document.Checklists.U_CheckCode);
                        dt_Checklists.SetValue("CheckScope", rowIdx, document.Checklists.U_CheckScope);
                        dt_Checklists.SetValue("Type", rowIdx, CheckpointTypeConverter.Convert(document.Checklists.U_Type));
                        dt_Checklists.SetValue("Required", rowIdx, (document.Checklists.U_RequiredEntry == YesNoType.tYES) ? "Y" : "N");
                        dt_Checklists.SetValue("Done", rowIdx, (document.Checklists.U_Done == YesNoType.tYES) ? "Y" : "N");
                        dt_Checklists.SetValue("MeterType", rowIdx, document.Checklists.U_MeterType);


                        #region Periodical Task specific Data 
                        #region First Reading
                        string entryType = "";
                        string mIPhsCode = "";
                        #region For debugging 
                        // For meter reading lines the entry type and physical code come from the
                        // DS_ properties; any exception while reading them is swallowed and both
                        // cells stay empty.
                        try
                        {
                            if (document.Checklists.U_Type == CheckpointType.MeterReading)
                            {

                                entryType = EntryTypeConverter.Convert(document.Checklists.DS_EntryType);

                                mIPhsCode = document.Checklists.DS_PhysicalMICode;

                            }
                        }
                        catch (Exception)
                        {

                        }

                        #endregion


                        #endregion



                        dt_Checklists.SetValue("EntryType", rowIdx, entryType);
                        dt_Checklists.SetValue("PhsMICode", rowIdx, mIPhsCode);

                        #region Inspection
                        string aspect = "";
                        string aspectDesc = "";
                        string pointType = "";
                        string pointTypeDesc = "";

                        // Inspection columns get values only for Defect lines; every other type
                        // writes empty strings into them.
                        if (document.Checklists.U_Type == CheckpointType.Defect)
                        {
                            aspect = document.Checklists.U_Aspect;
                            aspectDesc = document.Checklists.U_AspectDescription;
                            pointType = document.Checklists.U_PointType;
                            pointTypeDesc = document.Checklists.U_PointTypeDescription;
                        }

                        dt_Checklists.SetValue("Aspect", rowIdx, aspect);
                        dt_Checklists.SetValue("AspectDescription", rowIdx, aspectDesc);
                        dt_Checklists.SetValue("PointType", rowIdx, pointType);
                        dt_Checklists.SetValue("PointTypeDescription", rowIdx, pointTypeDesc);
                        #endregion

                        #endregion


                        #region Extra Data
                        dt_Checklists.SetValue("Findings", rowIdx, document.Checklists.U_Findings);
                        dt_Checklists.SetValue("MICode", rowIdx, document.Checklists.U_MICode);
                        dt_Checklists.SetValue("FollowUp", rowIdx, (document.Checklists.U_FollowUp == YesNoType.tYES) ? "Y" : "N");
                        dt_Checklists.SetValue("SrcFollUp", rowIdx, FollowUpSourceConverter.Convert(document.Checklists.U_SourceFollowUp));
                        dt_Checklists.SetValue("MemoFollUp", rowIdx, document.Checklists.U_MemoFollowUp);
                        dt_Checklists.SetValue("Remarks", rowIdx, document.Checklists.U_Remarks);

                        dt_Checklists.SetValue("TemplateMO", rowIdx, document.Checklists.U_TemplateMO);
                        dt_Checklists.SetValue("StatusMO", rowIdx, MaintenanceOrderStatusConverter.Convert(document.Checklists.U_MainOrderStatus));
                        dt_Checklists.SetValue("PriorityMO", rowIdx, document.Checklists.U_MainOrderPriority);

                        #endregion

                    }

                    // Leaves the checklist collection on its last line before the blank-row step
                    // repositions it.
                    document.Checklists.SetCurrentLine(document.Checklists.Count - 1);


                    dynamic drcCheckCode = "";
                    if (drs_Checklist.Count > 0)
                    {
                        drcCheckCode = dt_Checklists.GetValue("CheckCode", drs_Checklist.Count - 1);
                    }
                    // A blank entry row is appended when the table is empty or its last row
                    // already has a check code; a last row with an empty code already serves as
                    // the blank row. E.g. rows ending with a filled CheckCode get one more row,
                    // while a trailing empty row gets none.
                    if (drs_Checklist.Count == 0 || !string.IsNullOrEmpty(drcCheckCode))
                    {
                        // Tasks without a task code never get a blank entry row.
                        if (!string.IsNullOrEmpty(currTaskCode))
                        {
                            // The opened task keeps its number (a new one takes it now).
                            document.Tasks.SetCurrentLine(taskUdoRowNum);
                            currTaskLineNum = LineNumber(document.Tasks);
                            //Sets current line after the last element in the UDO list
                            SetEntryLine(document.Checklists);

                            // The entry line is tied to the chosen task, using the line number
                            // returned by LineNumber.
                            document.Checklists.U_TaskLineNum = currTaskLineNum;

                            drs_Checklist.Add();
                            var rowIndeks = drs_Checklist.Count - 1;
                            // The blank row takes the line number of the entry line (SetEntryLine), so
                            // the next save finds that line in the map.
                            dt_Checklists.SetValue("LineNo", rowIndeks, document.Checklists.U_LineNum);
                            dt_Checklists.SetValue("TaskLineNo", rowIndeks, document.Checklists.U_TaskLineNum);
                        }
                    }

                    // The matrix is loaded only once the table is complete; LoadToForm then pushes
                    // the document back to the form, and column access is set from the finished
                    // table.
                    mtx_Checklist.LoadFromDataSourceEx(false);

                    document.LoadToForm(form);

                    SetColumnsAccessOnCheckpointListMatrix(form, dt_Checklists);
                }
                finally
                {


                    // The COM objects are released from the innermost to the outermost before the
                    // form is unfrozen.
                    Memory.ReleaseComObject(udsTskSelRow);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(drs_Checklist);
                    Memory.ReleaseComObject(dt_Checklists);
                    Memory.ReleaseComObject(dts);
                    Memory.ReleaseComObject(dss);
                    Memory.ReleaseComObject(mtx_Checklist);
                    Memory.ReleaseComObject(item_Checklist);
                    Memory.ReleaseComObject(items);
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged; by then the inner finally has already
                // released the objects and unfrozen the form.
                throw;
            }




        }
    }
}
