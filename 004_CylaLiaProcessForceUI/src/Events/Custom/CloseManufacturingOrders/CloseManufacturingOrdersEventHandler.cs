/*
 * Handles item events of the DORBEFEN_MORC form, whose grid "morOrdrs" lists manufacturing orders
 * with Close and Finish checkboxes. Row clicks, Shift-click ranges, header clicks and column fills
 * build itemsToProcess, a dictionary from grid row to a (close, finish) flag pair that the
 * handlers below read or rewrite. Pressing item "1" walks that dictionary. It closes orders inside
 * a transaction and finishes others unless the user declines after a check for open PDC tasks. It
 * then collects per-order results for the summary form, clears the state and opens DORBEFEN_MORS.
 * Because keys are grid rows, the sort handler rebuilds them after resorting, and grid rows are
 * mapped to data table rows through GetDataTableRowIndex before values are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Resources.MORSelector;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.CloseManufacturingOrdersSummary;
using SAPbobsCOM;
using SAPbouiCOM;
using BoFormMode = SAPbouiCOM.BoFormMode;
using BoModifiersEnum = SAPbouiCOM.BoModifiersEnum;
using Form = SAPbouiCOM.Form;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrders
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MORC")]
    public partial class CloseManufacturingOrdersEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Starts with an empty work list and ascending as the current sort direction, so the first
        /// double-click sort is descending. selectAll starts true, so the first header click on a
        /// checkbox column fills it with "Y". columnUidcolumnNumberDictionary gives the column
        /// number that CommonSetting editability checks use for each checkbox column: Close is 1
        /// and Finish is 2.
        /// </summary>
        public CloseManufacturingOrdersEventHandler()
        {
            itemsToProcess = new Dictionary<int, Tuple<int, int>>();
            gridSortType = BoGridSortType.gst_Ascending;
            selectAll = true;
            columnUidcolumnNumberDictionary = new Dictionary<string, int>() { { "Close", 1 }, { "Finish", 2 } };
        }

        /// <summary>
        /// Runs before the press of item "1" and processes every row in itemsToProcess. Close
        /// entries are written in a transaction and report their own failure. Finish entries are
        /// updated without one, and only when the user did not decline at the PDC task prompt. Each
        /// processed row adds a (DocNum, success, message) tuple to the list handed to
        /// CloseManufacturingOrdersSummaryForm.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form=itemEvent.CurrentForm;

            if (itemEvent.ItemUID.Equals("1"))
            {
                // The form stays frozen for the whole batch; the finally block unfreezes it even
                // when something throws.
                form.Freeze(true);
                var pbar = new ProgressBarManager(ConnectionHolder.Application, Translation.GetTranslatedMessage("CT_FP_MORCLOSEProcessingTitle"), 100);
                try
                {
                    pbar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORCLOSE_Preparing"));
                    // The grid's CommonSetting, used below to lock the cells of rows that have
                    // been processed.
                    var grid = GetGridCommonSettings(form, "morOrdrs");

                    var gridSource = form.Items.Item("morOrdrs").Specific as Grid;
                    var datatable = form.DataSources.DataTables.Item("morDT");
                    int rowCount = datatable.Rows.Count;

                    var closeCellColumn = datatable.Columns.Item("Close").Cells;
                    var finishCellColumn = datatable.Columns.Item("Finish").Cells;
                    var resultsList = new List<Tuple<int, bool, string>>();

                    int pbarCounter = 0;
                    // Max is set from the dictionary before the filter step below can shrink it.
                    pbar.Max = itemsToProcess.Count;
                    DateTime startTime = DateTime.Now;
                    bool wereSomePDCTaskDone = false;
                    List<int> morWithExistingPCDTasks = new List<int>();
                    List<string> formattedKeys = new List<string>();
                    // Keys of rows marked to finish (Item2 == 1); only these are checked for open
                    // PDC tasks. Each grid row key is mapped to its data table row before DocEntry
                    // is read. Example: keys 0 and 3 showing DocEntry 12 and 40 give "12" and
                    // "40", which GenerateSqlInStatment turns into the docEntries parameter.
                    var keyList = itemsToProcess.Where(x => x.Value.Item2 == 1).Select(y => y.Key).ToList();
                    if (keyList.Count > 0)
                    {
                        foreach (var i in keyList)
                        {
                            formattedKeys.Add(datatable.GetValue("DocEntry", gridSource.GetDataTableRowIndex(i)).ToString());
                        }

                        QueryManager qm = new QueryManager();
                        qm.CommandText = MORSelectorResourceManager.GetResurce("docEntriesOfMorsThatHaveOpenedPDCTasks");
                        qm.SetSimpleWhereFields("U_BaseEntry");
                        qm.SetSimpleResultFields("U_BaseEntry");
                        qm.AddParameter("docEntries", QueryManager.GenerateSqlInStatment(formattedKeys));
                        // Each record gives the U_BaseEntry of an order with open PDC tasks.
                        // Duplicates can occur and are collapsed only when the message text is
                        // built.
                        using (var recordset = qm.Execute(string.Empty))
                        {
                            for (int j = 0; j < recordset.RecordCount; j++)
                            {
                                morWithExistingPCDTasks.Add(recordset.Fields.Item("U_BaseEntry").Value);
                                recordset.MoveNext();
                            }
                        }

                        // List.Remove drops only the first 0 entry, so a single 0 result does not
                        // by itself trigger the prompt.
                        morWithExistingPCDTasks.Remove(0);
                        if (morWithExistingPCDTasks.Count > 0)
                        {
                            // Button 1 is Yes. Any other answer sets wereSomePDCTaskDone, which
                            // makes the loop skip every Finish entry while Close entries still
                            // run.
                            if (ConnectionHolder.Application.MessageBox(
                                    Translation.GetTranslatedMessage("DORBEFEN_CheckIfThereArePDCTasksForMORs",
                                        string.Join(", ", morWithExistingPCDTasks.Distinct().ToArray()))
                                        , 1, Translation.GetTranslatedMessage("Yes")
                                        , Translation.GetTranslatedMessage("No")) != 1) // "Yes" button
                            {
                                wereSomePDCTaskDone = true;
                            }
                        }

                    }

                    // filterGuard is set to true by the EnableFilt handler. A missing or non-bool
                    // resource counts as off.
                    bool filterOn = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "filterGuard") as bool? ?? false;

                    if (filterOn)
                    {
                        // With the filter on, only keys that appear in the list
                        // FilterRowsFromGridDataTable returns for the grid are kept, so other
                        // marked rows are dropped from this batch.
                        List<int> filteredLines = CylaLia.ProcessForce.Tools.FormTools.FilterRowsFromGridDataTable(gridSource);
                        itemsToProcess= itemsToProcess.Where(x => filteredLines.Contains(x.Key)).ToDictionary(x => x.Key,x=>x.Value);
                    }

                    // Close is checked first: when Item1 is 1 the Finish flag is not looked at,
                    // and an entry with both flags 0 only advances the bar.
                    foreach (var entry in itemsToProcess)
                    {
                        pbarCounter++;
                        pbar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORCLOSE_Processing", pbarCounter, itemsToProcess.Count));

                        int rowNumber = entry.Key;
                        Tuple<int, int> entryType = entry.Value;

                        try
                        {
                            if (entryType.Item1 == 1)
                            {
                                //zamkniecie
                                IManufacturingOrder manufacturingOrderDocument = GetManufacturingOrderUdo();
                                // Loads the order by the DocEntry of the data table row behind
                                // this grid row, so a sorted grid still reaches the right order.
                                GetConcreteManufacturingOrderEx(manufacturingOrderDocument, gridSource, rowNumber);

                                try
                                {
                                    // Status and close date are written inside a transaction; on
                                    // failure the catch below rolls it back if it is still open.
                                    ConnectionHolder.StartTransaction();
                                    manufacturingOrderDocument.U_Status = ManufacturingOrderStatus.Closed;
                                    // The close date comes from the grid's U_CloseDate, which is
                                    // filled when the Close box is ticked. A null cell falls back
                                    // to the company date.
                                    var closedDateProperty = datatable.GetValue("U_CloseDate", gridSource.GetDataTableRowIndex(rowNumber));
                                    manufacturingOrderDocument.U_CloseDate = closedDateProperty == null
                                        ? ConnectionHolder.GetCompanyDate()
                                        : (DateTime)closedDateProperty;
                                    manufacturingOrderDocument.Update();
                                    ConnectionHolder.EndTransaction();
                                    resultsList.Add(
                                        Tuple.Create(manufacturingOrderDocument.DocNum, true,
                                            Translation.GetTranslatedMessage("CloseManufacturingOrderResultClosed")));

                                    // Locks the processed row so it can't be marked again.
                                    // CommonSetting rows are one-based here, so grid row 0 becomes
                                    // row 1. Column 1 is Close per
                                    // columnUidcolumnNumberDictionary, and column 6 is locked as
                                    // well.
                                    SetCellEditable(rowNumber + 1, 1, false, grid);
                                    SetCellEditable(rowNumber + 1, 6, false, grid);
                                }
                                catch (Exception ex)
                                {
                                    if (ConnectionHolder.InTransaction())
                                    {
                                        ConnectionHolder.EndTransaction(BoWfTransOpt.wf_RollBack);
                                    }

                                    // The failure is recorded with the document's DocNum and the
                                    // exception text, and the loop moves on to the next row.
                                    resultsList.Add(Tuple.Create(manufacturingOrderDocument.DocNum, false, ex.Message));
                                }

                                // This branch advances the bar itself and skips the NextPosition
                                // at the end of the loop, so each row advances the bar once.
                                pbar.NextPosition();
                                continue;
                            }

                            // The Finish update runs without a transaction; a failure here lands
                            // in the outer catch.
                            if (entryType.Item2 == 1 && wereSomePDCTaskDone == false)
                            {
                                IManufacturingOrder manufacturingOrderDocument = GetManufacturingOrderUdo();
                                GetConcreteManufacturingOrderEx(manufacturingOrderDocument, gridSource, rowNumber);
                                manufacturingOrderDocument.U_Status = ManufacturingOrderStatus.Finished;
                                manufacturingOrderDocument.Update();
                                resultsList.Add(
                                    Tuple.Create(manufacturingOrderDocument.DocNum, true,
                                        Translation.GetTranslatedMessage("CloseManufacturingOrderResultFinished")));
                                // Locks the Finish cell (column 2) of the finished row.
                                SetCellEditable(rowNumber + 1, 2, false, grid);
                            }
                        }
                        catch (Exception ex)
                        {
                            // DocNum is read from the grid's data table, because the order may not
                            // have loaded. The inner exception's message is used when there is
                            // one.
                            resultsList.Add(
                                Tuple.Create(datatable.GetValue("DocNum", gridSource.GetDataTableRowIndex(rowNumber)),
                                    false, (ex.InnerException ?? ex).Message));
                        }

                        pbar.NextPosition();
                    }
                    // Results are handed over through a static field of the summary form.
                    CloseManufacturingOrdersSummaryForm._data = resultsList;
                    var totalTime = DateTime.Now - startTime;
                }
                finally
                {
                    // Runs even when the batch throws. It clears the selection so no row carries
                    // over into the next press, and it always opens the DORBEFEN_MORS form.
                    pbar.CloseDisplayTextField();
                    form.Freeze(false);
                    pbar.Dispose();
                    itemsToProcess.Clear();
                    FormDispatcher.Dispatch("DORBEFEN_MORS").LoadForm();
                }
            }
        }


        /// <summary>
        /// Creates an empty manufacturing order UDO through UdoFactoryClass, which callers then
        /// load with GetByKey. A result that isn't an IManufacturingOrder comes back as null.
        /// </summary>
        private IManufacturingOrder GetManufacturingOrderUdo()
        {
            var container = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            return container as IManufacturingOrder;
        }

        /// <summary>
        /// Runs after a press in the form and keeps itemsToProcess in step with clicks on Close and
        /// Finish. A plain click stores its row in _rowClicked as the anchor, and a Shift-click
        /// then covers every row from that anchor to the clicked row. Other modifiers neither move
        /// the anchor nor make a range.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            bool wasAnyRowSelected = false;
            int firstSelectedRowNum = 0;
            int endOfSelectedRowsNum = 0;
            int selectedRowNum = itemEvent.Row;

            if (itemEvent.OriginalEvent.Modifiers==BoModifiersEnum.mt_None)
            {
                _rowClicked = selectedRowNum;
            }
            else if (itemEvent.OriginalEvent.Modifiers==BoModifiersEnum.mt_SHIFT)
            {
                
                wasAnyRowSelected = true;
                firstSelectedRowNum  = _rowClicked;
                endOfSelectedRowsNum = selectedRowNum;
                // Orders the range so the loops below can count upward. Example: with anchor 7, a
                // Shift-click on row 3 gives rows 3 to 7.
                if (selectedRowNum < _rowClicked)
                {
                    firstSelectedRowNum = selectedRowNum;
                    endOfSelectedRowsNum = _rowClicked;
                }
            }

            // Row -1 is a column header press, which is handled further down.
            if (itemEvent.ItemUID.Equals("morOrdrs")==true&&selectedRowNum>=0)
            {
                if (itemEvent.ColUID.Equals("Close")==true)
                {
                    // A click on a row already in the list removes it, whatever its flags, and
                    // returns early, so the close date code below does not run for an unticked
                    // row.
                    if (itemsToProcess.ContainsKey(selectedRowNum))
                    {
                        itemsToProcess.Remove(selectedRowNum);
                        return;
                    }
                    else
                    {
                        Tuple<int, int> closeAndFinishFlags = Tuple.Create(1,0); //1 - zamkniecie, 2- ukończenie
                        if (wasAnyRowSelected==true)
                        {
                            // A Shift range replaces the whole list, including rows marked earlier
                            // outside the range.
                            itemsToProcess.Clear();
                            for(int i = firstSelectedRowNum; i <= endOfSelectedRowsNum; ++i) {

                                itemsToProcess.Add(i,closeAndFinishFlags);
                            }
                        }
                        else
                        {
                            itemsToProcess.Add(selectedRowNum, closeAndFinishFlags);
                        }
                        
                    }
                }
                if (itemEvent.ColUID.Equals("Finish")==true)
                {
                    // Same toggle as Close: any existing entry for the row is removed, even one
                    // marked to close.
                    if (itemsToProcess.ContainsKey(selectedRowNum))
                    {
                        itemsToProcess.Remove(selectedRowNum);
                        return;
                    }
                    else
                    {
                        // Flags (0,1) mark a row to finish.
                        Tuple<int, int> closeAndFinishFlags = Tuple.Create(0,1); // 1 - zamkniecie, 2- ukończenie
                        if (wasAnyRowSelected==true)
                        {
                            itemsToProcess.Clear();
                            for(int i = firstSelectedRowNum; i <= endOfSelectedRowsNum; ++i) {
                           
                                itemsToProcess.Add(i, closeAndFinishFlags);
                            }
                        }
                        else
                        {
                            itemsToProcess.Add(selectedRowNum, closeAndFinishFlags);
                        }
                    }
                }
            }
            if (itemEvent.ItemUID.Equals("cancel"))
            {
                form.Close();
            }
            

            // The button switches its caption between "Filtering" and "Disable filter". The
            // caption after the switch decides in the finally block whether the grid is enabled
            // again.
            if (itemEvent.ItemUID.Equals("EnableFilt"))
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    Form activeForm = itemEvent.CurrentForm;
                    Item quickDisableFilteringButton = activeForm.Items.Item("EnableFilt");
                    Button quickDisableFilteringButtonSpecific = (Button)quickDisableFilteringButton.Specific;
                    if (quickDisableFilteringButtonSpecific.Caption == "Filtering")
                    {
                        quickDisableFilteringButtonSpecific.Caption = "Disable filter";
                    }
                    else
                    {
                        quickDisableFilteringButtonSpecific.Caption = "Filtering";
                    }
                    var emptyCfl = activeForm.Items.Item("emptyCfl");
                    var morOrdrs = activeForm.Items.Item("morOrdrs");
                    try
                    {
                        // The grid is disabled while menu 4870 runs, with focus on emptyCfl.
                        // filterGuard on this form tells the item "1" handler to process only
                        // filtered rows. triggerForm, stored on the form that is active after the
                        // menu, points back to this form.
                        emptyCfl.Click(BoCellClickType.ct_Regular);
                        morOrdrs.Enabled = false;
                        emptyCfl.Click( BoCellClickType.ct_Regular);
                        ConnectionHolder.Application.ActivateMenuItem("4870");
                        CylaLia.Core.UI.Tools.FormDataHolder.SetResource(itemEvent.CurrentForm.UniqueID, "filterGuard", true);
                        CylaLia.Core.UI.Tools.FormDataHolder.SetResource(CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.UniqueID, "triggerForm", activeForm.UniqueID);
                    }
                    catch (Exception e)
                    {
                        /* ignored*/
                    }
                    finally
                    {
                        // The grid is enabled again only when the caption is back to "Filtering";
                        // otherwise it stays disabled while the filter is on.
                        if (quickDisableFilteringButtonSpecific.Caption == "Filtering")
                        {
                            morOrdrs.Enabled = true;
                        }
                    }

                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }


            if (itemEvent.ItemUID.Equals("morOrdrs")==true)
                {
                    // A header click (Row -1) fills the whole column through FillColumnRows. Both
                    // checkbox columns share selectAll, so after Close has been filled with "Y",
                    // the next header click on Finish fills "N".
                    if (itemEvent.Row==-1)
                    {
                        if (itemEvent.ColUID.Equals("Close")==true)
                        {
                            if (selectAll)
                            {
                                selectAll = !selectAll;
                                FillColumnRows(itemEvent.ColUID, "Y");
                            }
                            else
                            {
                                FillColumnRows(itemEvent.ColUID, "N");
                                selectAll = !selectAll;
                            }

                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        if (itemEvent.ColUID.Equals("Finish")==true)
                        {
                            if (selectAll)
                            {
                                FillColumnRows(itemEvent.ColUID, "Y");
                                selectAll = !selectAll;
                            }
                            else
                            {
                                FillColumnRows(itemEvent.ColUID, "N");
                                selectAll = !selectAll;
                            }

                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else
                    {
                        // After a tick in Close, rows whose Close cell is now "Y" and have no
                        // close date get the company date. For a Shift range, each row in the
                        // range is checked.
                        if (itemEvent.ColUID.Equals("Close"))
                        {
                            var grid = form.Items.Item("morOrdrs").Specific as Grid;
                            var dataSources = itemEvent.CurrentForm.DataSources;
                            var dataTables = dataSources.DataTables;

                            var dt = dataTables.Item("morDT");
                            try
                            {
                                if (wasAnyRowSelected)
                                {
                                    for (int j = firstSelectedRowNum; j <= endOfSelectedRowsNum; ++j)
                                    {
                                        // The grid row is mapped to its data table row before the
                                        // cell is read.
                                        int row = grid.GetDataTableRowIndex(j);
                                        var closedStateCheckBox = dt.GetValue("Close", row);
                                        if (closedStateCheckBox == "Y")
                                        {
                                            var closedDateProperty = dt.GetValue("U_CloseDate", row);
                                            if (closedDateProperty == null)
                                            {
                                                dt.SetValue("U_CloseDate", row, ConnectionHolder.GetCompanyDate());
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    int closedRow = grid.GetDataTableRowIndex(itemEvent.Row);
                                    var closedStateCheckBox = dt.GetValue("Close", closedRow);
                                    if (closedStateCheckBox == "Y")
                                    {
                                        var closedDateProperty = dt.GetValue("U_CloseDate", closedRow);
                                        if (closedDateProperty == null)
                                        {
                                            dt.SetValue("U_CloseDate", closedRow, ConnectionHolder.GetCompanyDate());
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // The COM objects are released whether or not the date writes
                                // fail.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid, dataSources, dataTables,dt);
                            }
                        }
                    }
                }
            
        }

        

        /// <summary>
        /// Builds the status bar text from three translated templates, each filled with its count
        /// through string.Format. They are joined with nothing between them, so any spacing must
        /// come from the templates. The text is shown as a long warning.
        /// </summary>
        private void ShowSummaryInformation(int closedNum, int finishedNum, int closedAndFinished)
        {
            string closedInfo = Translation.GetTranslatedMessage("DORBEFEN_MOR_CLOSED");
            string finishedInfo = Translation.GetTranslatedMessage("DORBEFEN_MOR_FINISHED");
            string closedAndFinishedInfo = Translation.GetTranslatedMessage("DORBEFEN_MOR_CLOSED_AND_FINISHED");
            string closedMessage = string.Format(closedInfo, closedNum);
            string finishedMessage = string.Format(finishedInfo, finishedNum);
            string closedAndFinishedMessage = string.Format(closedAndFinishedInfo, closedAndFinished);
            string summaryMessage = $"{closedMessage}{finishedMessage}{closedAndFinishedMessage}";
            ConnectionHolder.Application.StatusBar.SetText(summaryMessage, BoMessageTime.bmt_Long,
                BoStatusBarMessageType.smt_Warning);
        }

        private string GetCodeForItemCode(object itemCode)
        {
            CTRecordset recordset = null;
            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OBOM";
                qm.SetSimpleResultFields("Code");
                qm.SetSimpleWhereFields("U_ItemCode");
                recordset = qm.ExecuteSimpleParameters(string.Empty, itemCode);

                if (recordset.RecordCount > 0)
                {
                    var recordSetResult = recordset.Fields.Item("Code").Value;
                    return recordSetResult.ToString();
                }

                return string.Empty;
            }
            finally
            {
                recordset?.CleanMemory();
            }
        }

        private string GetBomCodeByRouting(object route)
        {
            CTRecordset recordset = null;
            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OBOM";
                qm.SetSimpleResultFields("Code");
                qm.SetSimpleWhereFields("U_Revision");
                recordset = qm.ExecuteSimpleParameters(string.Empty, route);
                return recordset.Fields.Item("Code").Value;
            }
            finally
            {
                recordset?.CleanMemory();
            }
        }

        /// <summary>
        /// Casts the value to int and formats it; used to turn a DocEntry cell into the key string
        /// for opening a document form.
        /// </summary>
        private string ConvertDynamicToString(dynamic dynamic)
        {
            return ((int)dynamic).ToString();
        }

        /// <summary>
        /// rowNum is one-based here; callers pass grid row + 1.
        /// </summary>
        private void SetCellEditable(int rowNum, int columnNum, bool isEditable, CommonSetting commonSettings)
        {
            commonSettings.SetCellEditable(rowNum, columnNum, isEditable);
        }

        private bool GetEditableStateForCell(int rowNum, int colNum, CommonSetting commonSettings)
        {
            return commonSettings.GetCellEditable(rowNum, colNum);
        }

        /// <summary>
        /// The item gridUid must be a Grid, or the cast throws.
        /// </summary>
        private CommonSetting GetGridCommonSettings(Form form, String gridUid)
        {
            return ((Grid)form.Items.Item(gridUid).Specific).CommonSetting;
        }


        #region Helper methods for ManufacturingOrder

        /// <summary>
        /// Reads DocEntry from data table row i directly, without mapping a grid row the way
        /// GetConcreteManufacturingOrderEx does.
        /// </summary>
        private void GetConcreteManufacturingOrder(IManufacturingOrder udo, DataTable dt, int i)
        {
            string morDocEntry = GetManufacturingOrderDocNum(dt, i);
            GetConcreteManufacturingOrderHelper(udo, morDocEntry);
        }

        private string GetManufacturingOrderDocNum(DataTable dt, int i)
        {
            var docEntryColumn = dt.Columns.Item("DocEntry").Cells;
            return docEntryColumn.Item(i).Value.ToString();
        }

        private void GetConcreteManufacturingOrderEx(IManufacturingOrder udo, Grid grid, int i)
        {
            string morDocEntry = GetManufacturingOrderDocNumEx(grid, i);
            GetConcreteManufacturingOrderHelper(udo, morDocEntry);
        }

        /// <summary>
        /// Maps grid row i to its data table row, then reads DocEntry there. Example: after a
        /// descending sort, grid row 0 may show data row 9, so DocEntry comes from row 9.
        /// </summary>
        private string GetManufacturingOrderDocNumEx(Grid grid, int i)
        {
            int tableRowOfGridRow = grid.GetDataTableRowIndex(i);
            var docEntryColumn = grid.DataTable.Columns.Item("DocEntry").Cells;
            return docEntryColumn.Item(tableRowOfGridRow).Value.ToString();
        }

        /// <summary>
        /// Loads into udo the order whose key is the given DocEntry string.
        /// </summary>
        private static void GetConcreteManufacturingOrderHelper(IManufacturingOrder udo, string morDocEntry)
        {
            udo.GetByKey(morDocEntry);
        }

        #endregion

        /// <summary>
        /// Sets the column to "Y" or "N" on every row of this form's grid and keeps itemsToProcess
        /// in step. It does nothing unless the active form is DORBEFEN_MORC.
        /// </summary>
        private void FillColumnRows(string columnUid, String value)
        {
            // Works on the active form rather than on a form passed in.
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            if (oForm.TypeEx != "DORBEFEN_MORC") return;

            oForm.Freeze(true);
            var oGrid = oForm.Items.Item("morOrdrs").Specific as Grid;
            var oDataTable = oGrid.DataTable;
            var dataCells = oDataTable.Columns.Item(columnUid).Cells;
            // i serves as the grid row for the work list keys and the editability check, and it is
            // mapped to its data table row for cell reads and writes.
            int rowCount = dataCells.Count;
            for (int i = 0; i < rowCount; i++)
            {
                int dataTableRowNumber = oGrid.GetDataTableRowIndex(i);

                // Locked cells, such as those disabled after processing, are skipped and keep both
                // their value and their entry. The CommonSetting row is i + 1.
                if (IsCellEditable(oGrid, i + 1,columnUidcolumnNumberDictionary[columnUid]))
                {
                    if(columnUid.Equals("Close"))
                    {
                        if(value.Equals("n",StringComparison.OrdinalIgnoreCase)) 
                        {
                            // "N" removes only a row marked to close, so a row marked to finish
                            // stays in the work list with its Finish box.
                            if (itemsToProcess.ContainsKey(i) && itemsToProcess[i].Item1 == 1) itemsToProcess.Remove(i);
                        }
                        else if(value.Equals("y",StringComparison.OrdinalIgnoreCase)) 
                        {
                            // An existing entry is left as it is, so a row already marked to
                            // finish keeps (0,1) even though its Close cell becomes "Y".
                            if (itemsToProcess.ContainsKey(i) == false)
                            {
                                itemsToProcess.Add(i, Tuple.Create(1,0));
                            }
                            // Ticking Close here also fills a missing close date, as a single
                            // Close click does.
                            var closedDateProperty = oDataTable.GetValue("U_CloseDate", dataTableRowNumber);
                            if (closedDateProperty == null)
                            {
                                oDataTable.SetValue("U_CloseDate", dataTableRowNumber, ConnectionHolder.GetCompanyDate());
                            }
                        }
                    }
                    else if(columnUid.Equals("Finish"))
                    {
                            if(value.Equals("n",StringComparison.OrdinalIgnoreCase)) 
                            {
                                // "N" on Finish removes the row's entry whatever its flags, unlike
                                // "N" on Close.
                                itemsToProcess.Remove(i);
                            }
                            else if(value.Equals("y",StringComparison.OrdinalIgnoreCase)) 
                            {
                                if (itemsToProcess.ContainsKey(i) == false)
                                {
                                    itemsToProcess.Add(i, Tuple.Create(0,1));
                                }
                            }
                    }

                    // The value is written to the data table row behind grid row i.
                    dataCells.Item(dataTableRowNumber).Value = value;
                }
            }
            oForm.Freeze(false);
        }

        bool IsCellEditable(Grid grid,int rowNumber, int columnNumber)
        {
            return grid.CommonSetting.GetCellEditable(rowNumber, columnNumber);
        }

        /// <summary>
        /// Returns true only for the exact string "Y"; "y" and "N" both give false.
        /// </summary>
        bool IsFieldSetOn(DataCells dataCells, int i)
        {
            var dataCellsValue = dataCells.Item(i).Value;
            if (dataCellsValue.Equals("Y")==true)
            {
                return true;
            }

            return false;
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("morOrdrs")==true)
            {
                var grid = itemEvent.CurrentForm.Items.Item("morOrdrs").Specific as Grid;
                // Double-clicks on the Close and Finish columns are left out, so ticking boxes
                // never re-sorts the grid.
                if (itemEvent.ColUID.Equals("Close")==false&&itemEvent.ColUID.Equals("Finish")==false)
                {
                    var gridColumn = grid.Columns.Item(itemEvent.ColUID);
                    // Double-clicking any column other than a checkbox column re-sorts the grid.
                    // One shared sort direction is flipped on each double-click, whichever column
                    // it is on.
                    // Selections are held by data row during the sort and then keyed by their new
                    // grid rows.
                    var selectedByDataRow = itemsToProcess.ToDictionary(x => grid.GetDataTableRowIndex(x.Key), x => x.Value);
                    // Example: data row 5 marked at grid row 0 shows at grid row 3 after the sort,
                    // so its entry is re-keyed to 3.
                    gridSortType = gridSortType==BoGridSortType.gst_Ascending?BoGridSortType.gst_Descending:BoGridSortType.gst_Ascending;
                    gridColumn.TitleObject.Sort(gridSortType);
                    itemsToProcess.Clear();
                    for (int v = 0; v < grid.Rows.Count; v++)
                    {
                        int dataRow = grid.GetDataTableRowIndex(v);
                        if (selectedByDataRow.ContainsKey(dataRow)) itemsToProcess.Add(v, selectedByDataRow[dataRow]);
                    }

                }
            }
            
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A reopened form starts with nothing marked.
            itemsToProcess.Clear();
        }

        /// <summary>
        /// This handler only receives events from DORBEFEN_MORC forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // string.Equals here is ordinal and case-sensitive.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_MORC");
        }

        /// <summary>
        /// Handles link arrows in grid cells. Each branch reads from the data table row behind the
        /// pressed grid row and calls SetBubbleEvent(false) so the event is not passed on.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("morOrdrs"))
            {
                var grid = itemEvent.CurrentForm.Items.Item("morOrdrs").Specific as Grid;
                int tableRowOfGridRow = grid.GetDataTableRowIndex(itemEvent.Row);
                if (itemEvent.ColUID.Equals("DocEntry"))
                {
                    // The DocEntry and DocNum links both open DORBEFEN_6 with the row's DocEntry,
                    // converted by ConvertDynamicToString.
                    var docEntryColumn = grid.DataTable.GetValue("DocEntry", tableRowOfGridRow);
                    string dir = this.ConvertDynamicToString(docEntryColumn);
                    FormOpener.OpenDocumentForm("DORBEFEN_6", dir, ObjectTypes.ManufacturingOrder);
                    this.SetBubbleEvent(false);


                }

                if (itemEvent.ColUID.Equals("DocNum"))
                {
                    var docEntryColumn = grid.DataTable.GetValue("DocEntry", tableRowOfGridRow);
                    string dir = this.ConvertDynamicToString(docEntryColumn);
                    FormOpener.OpenDocumentForm("DORBEFEN_6", dir, ObjectTypes.ManufacturingOrder);
                    this.SetBubbleEvent(false);
                }
                if (itemEvent.ColUID.Equals("U_ItemCode"))
                {
                    var itemCodeValue = grid.DataTable.GetValue("U_ItemCode", tableRowOfGridRow);
                    // Opens the form of menu 3073, puts it in find mode, writes the item code into
                    // item "5" and clicks item "1" to run the search, all while the form is
                    // frozen.
                    ConnectionHolder.Application.Menus.Item("3073").Activate();
                    Form itemForm = ConnectionHolder.Application.Forms.ActiveForm;
                        itemForm.Freeze(true);
                        itemForm.Mode = BoFormMode.fm_FIND_MODE;
                        var usedId = (EditText)itemForm.Items.Item("5").Specific;
                        usedId.Value = itemCodeValue;
                        itemForm.Items.Item("1").Click(BoCellClickType.ct_Regular);
                    itemForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
                if (itemEvent.ColUID.Equals("U_BOMCode"))
                {
                    var itemBomCodeValue = grid.DataTable.GetValue("U_BOMCode", tableRowOfGridRow);
                    // Opens DORBEFEN_2 for the cell's BOM code.
                    FormOpener.OpenMasterDataForm("DORBEFEN_2",
                        itemBomCodeValue, true);
                    this.SetBubbleEvent(false);


                }

                if (itemEvent.ColUID.Equals("U_RtgCode"))
                {
                    // Opens DORBEFEN_13 with the value of the cell's U_RtgCode.
                    var itemBomCodeValue = grid.DataTable.GetValue("U_RtgCode", tableRowOfGridRow);
                    FormOpener.OpenMasterDataForm("DORBEFEN_13",
                        itemBomCodeValue, true);
                    this.SetBubbleEvent(false);
                }

                if (itemEvent.ColUID.Equals("U_Revision"))
                {
                    var itemRevisionValue = grid.DataTable.GetValue("U_Revision", tableRowOfGridRow);
                    // The U_Revision value is used to look up a BOM code, and that BOM opens in
                    // DORBEFEN_2.
                    string itemRevisionString = itemRevisionValue;
                    string bomCodeString = this.GetBomCodeByRouting(itemRevisionString);
                    FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCodeString, true);
                    this.SetBubbleEvent(false);
                }
            }
        }
    }
}
