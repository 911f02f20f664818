/*
 * Handles item events for the form type "DORBEFEN_MORC", which lists manufacturing orders in the
 * grid "morOrdrs" with Close and Finish checkbox columns. Clicks, shift-clicks and header clicks
 * build up the shared itemsToProcess dictionary. It maps a visual grid row to a (close, finish)
 * flag pair, and double-click sorting re-keys it so the marks stay with their orders. Pressing
 * item "1" walks that dictionary. Each order is released for closing inside a transaction or set
 * to Finished, and a result line is collected for the summary form. The selections are then
 * cleared and the "DORBEFEN_MORS" form is loaded. Link arrows in the grid open the related
 * document or master-data forms.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Bridge;
using CylaLia.Core.DI.Database.QueryManagement;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Objects;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Resources.MORSelector;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.CloseManufacturingOrdersSummary;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Form = SAPbouiCOM.Form;
using Item = SAPbouiCOM.Item;

namespace CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrders
{
    [EnableEvent("DORBEFEN_MORC")]
    public partial class CloseManufacturingOrdersEventHandler : ApplicationItemEvent
    {
        #region Constructor

        /// <summary>
        /// Sets the starting state. The selection map is empty, and the first double-click sort
        /// flips the ascending value, so it sorts descending. The first header click selects rather
        /// than clears. Close and Finish map to the CommonSetting column numbers 1 and 2 used for
        /// editability checks.
        /// </summary>
        public CloseManufacturingOrdersEventHandler()
        {
            itemsToProcess = new Dictionary<int, Tuple<int, int>>();
            gridSortType = BoGridSortType.gst_Ascending;
            selectAll = true;
            columnUidcolumnNumberDictionary = new Dictionary<string, int>
            {
                { "Close", 1 },
                { "Finish", 2 }
            };
        }

        #endregion Constructor

        #region OnItemPressedBefore

        /// <summary>
        /// Runs the batch when item "1" is pressed. Rows marked for finishing are checked for open
        /// tasks first, and the user may skip finishing them. The selection is then limited to
        /// filtered rows when a filter is on, and each marked row is processed. Per-row failures
        /// are recorded rather than thrown.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID.Equals("1"))
            {
                // The form stays frozen for the whole run, and the finally block always unfreezes
                // it.
                form.Freeze(true);

                var progressBarManager = new ProgressBarManager(ConnectionHolder.Application, Translation.GetTranslatedMessage("CT_FP_MORCLOSEProcessingTitle"), 100);
                try
                {
                    progressBarManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORCLOSE_Preparing"));
                    var commonSettings = GetGridCommonSettings(form, "morOrdrs");

                    var grid = form.Items.Item("morOrdrs").Specific as Grid;
                    var dt = form.DataSources.DataTables.Item("morDT");
                    var rowsCount = dt.Rows.Count;

                    var closeCol = dt.Columns.Item("Close");
                    var closeColumnCells = closeCol.Cells;

                    var finishColumnCells = dt.Columns.Item("Finish").Cells;
                    var confirmationResult = new List<Tuple<int, bool, string>>();
                    var itemNumber = 0;
                    // The maximum is taken before the filter narrows itemsToProcess, so it can
                    // exceed the number of rows actually processed.
                    progressBarManager.Max = itemsToProcess.Count;
                    DateTime startDate = DateTime.Now;
                    var skipFinish = false;
                    var morsWithOpenTasks = new List<int>();
                    var docEntries = new List<string>();
                    // Rows whose finish flag is 1 are collected here. DocEntry is read through
                    // GetDataTableRowIndex because the keys are visual rows, which differ from
                    // data rows after sorting.
                    var rowsToFinish = itemsToProcess.Where(x => x.Value.Item2 == 1).Select(y => y.Key).ToList();
                    if (rowsToFinish.Count > 0)
                    {
                        foreach (var row in rowsToFinish)
                        {
                            docEntries.Add(dt.GetValue("DocEntry", grid.GetDataTableRowIndex(row)).ToString());
                        }
                        var qm = new QueryManager();
                        // The docEntriesOfMorsThatHaveOpenedPDCTasks query runs over the collected
                        // DocEntry values, passed as one IN list, and returns the U_BaseEntry of
                        // each match.
                        qm.CommandText = MORSelectorResourceManager.GetResurce("docEntriesOfMorsThatHaveOpenedPDCTasks");
                        qm.SetSimpleWhereFields("U_BaseEntry");
                        qm.SetSimpleResultFields("U_BaseEntry");
                        qm.AddParameter("docEntries", QueryManager.GenerateSqlInStatment(docEntries));
                        using (var record = qm.Execute(string.Empty))
                        {
                            for (int r = 0; r < record.RecordCount; r++)
                            {
                                morsWithOpenTasks.Add(record.Fields.Item("U_BaseEntry").Value);
                                record.MoveNext();
                            }
                        }
                        // A 0 entry is dropped so it is not reported to the user as an order.
                        if (morsWithOpenTasks.Contains(0))
                        {
                            morsWithOpenTasks.Remove(0);
                        }
                        // The question names each order once, for example [12, 12, 15] shows "12,
                        // 15". Any answer other than the first button ("Yes") sets skipFinish,
                        // which stops every Finish step in this run but leaves Close steps
                        // running.
                        if (morsWithOpenTasks.Count > 0 && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CheckIfThereArePDCTasksForMORs", string.Join(", ", morsWithOpenTasks.Distinct().ToArray())), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) != 1)
                        {
                            skipFinish = true;
                        }
                    }

                    // filterGuard is set by the EnableFilt button handler. When it is on, only
                    // selections whose visual row is among the rows the filter leaves are kept.
                    bool? filterActivated = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "filterGuard");
                    if (filterActivated == true)
                    {
                        var filteredLines = FormTools.FilterRowsFromGridDataTable(grid);
                        itemsToProcess = itemsToProcess.Where(x => filteredLines.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value);
                    }

                    // Each entry is handled on its own, so one failing order adds a failure line
                    // and the loop goes on with the next.
                    foreach (var mor in itemsToProcess)
                    {
                        itemNumber++;
                        progressBarManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORCLOSE_Processing", itemNumber, itemsToProcess.Count));
                        int i = mor.Key;
                        var values = mor.Value;
                        // Close mor
                        try
                        {
                            // Close wins over Finish. A row with the close flag is only closed,
                            // and the continue below skips the Finish step for it.
                            if (values.Item1 == 1)
                            {
                                // A new document object is created for each row and loaded by the
                                // row's DocEntry before it is changed.
                                var udo = GetManufacturingOrderUdo();
                                GetConcreteManufacturingOrderEx(udo, grid, i);

                                try
                                {
                                    // The status change and close date are written in one
                                    // transaction, so a failed Update leaves the order as it was.
                                    ConnectionHolder.StartTransaction();
                                    udo.U_Status = ManufacturingOrderStatus.ReleasedForClosing;

                                    var finishDate = (dt.GetValue("U_CloseDate", grid.GetDataTableRowIndex(i)));
                                    // A blank close date in the grid falls back to the company
                                    // date.
                                    udo.U_CloseDate = finishDate != null ? (DateTime)(finishDate) : ConnectionHolder.GetCompanyDate();
                                    udo.Update();

                                    ConnectionHolder.EndTransaction(BoWfTransOpt.wf_Commit);
                                    confirmationResult.Add(Tuple.Create(udo.DocNum, true, Translation.GetTranslatedMessage("CloseManufacturingOrderResultClosed")));
                                    // CommonSetting rows are 1-based, hence i + 1. Columns 1 and 6
                                    // are locked so a closed order can't be marked again.
                                    SetCellEditable(i + 1, 1, false, commonSettings);
                                    SetCellEditable(i + 1, 6, false, commonSettings);
                                }
                                catch (Exception ex)
                                {
                                    // Rolls back only while a transaction is still open, so an
                                    // error thrown after the commit doesn't try to end a finished
                                    // one.
                                    if (ConnectionHolder.InTransaction()) ConnectionHolder.EndTransaction(BoWfTransOpt.wf_RollBack);
                                    confirmationResult.Add(Tuple.Create(udo.DocNum, false, ex.Message));
                                }
                                // The progress bar advances here because the continue skips the
                                // advance at the end of the loop.
                                progressBarManager.NextPosition();
                                continue;
                            }
                            // Finish mor

                            if (values.Item2 == 1 && !skipFinish)
                            {
                                // Finishing runs without a transaction. A failure here is caught
                                // by the outer catch, which reports the order by DocNum from the
                                // grid.
                                var udo = GetManufacturingOrderUdo();
                                GetConcreteManufacturingOrderEx(udo, grid, i);

                                udo.U_Status = ManufacturingOrderStatus.Finished;
                                udo.Update();
                                confirmationResult.Add(Tuple.Create(udo.DocNum, true, Translation.GetTranslatedMessage("CloseManufacturingOrderResultFinished")));
                                // Locks the Finish cell (column 2) of the finished row, using the
                                // 1-based row number.
                                SetCellEditable(i + 1, 2, false, commonSettings);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The inner exception's message is preferred when present, since
                            // wrapped errors tend to carry the real cause there.
                            confirmationResult.Add(Tuple.Create(
                             (int)(dt.GetValue("DocNum", grid.GetDataTableRowIndex(i))), false, (ex.InnerException ?? ex).Message));
                        }
                        progressBarManager.NextPosition();
                    }

                    // The results are handed to the summary form through its static field. Each
                    // entry holds the DocNum, whether it succeeded, and a message.
                    CloseManufacturingOrdersSummaryForm._data = confirmationResult;
                    var diff = DateTime.Now - startDate;
                }
                finally
                {
                    // Runs even when the batch throws. It closes and disposes the progress bar,
                    // unfreezes the form, drops all selections and loads "DORBEFEN_MORS".
                    progressBarManager.CloseDisplayTextField();
                    form.Freeze(false);
                    progressBarManager.Dispose();
                    itemsToProcess.Clear();
                    FormDispatcher.Dispatch("DORBEFEN_MORS").LoadForm();
                }
            }
        }
        #endregion OnItemPressedBefore

        #region OnItemPressedAfter

        /// <summary>
        /// Tracks Close and Finish marks, handles the cancel and filter buttons, toggles whole
        /// columns from their headers, and fills a missing close date when an order is marked to
        /// close.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var shiftValuePressed = false;
            var firstShiftCheckPosition = 0;
            var lastShiftCheckPosition = 0;

            // itemEvent.Row is the visual grid row. It is -1 for a column header.
            int lastSelectedRow = itemEvent.Row;
            // clear shift selection when clicking normal
            if (itemEvent.OriginalEvent.Modifiers == BoModifiersEnum.mt_None)
            {
                // A plain click moves the anchor row that a later shift-click measures its range
                // from.
                _rowClicked = lastSelectedRow;
            }
            // check for shift selection when clicking
            else if (itemEvent.OriginalEvent.Modifiers == BoModifiersEnum.mt_SHIFT)
            {
                shiftValuePressed = true;
                firstShiftCheckPosition = _rowClicked;
                lastShiftCheckPosition = lastSelectedRow;
                // The range is ordered low to high. With an anchor of 3 and a shift-click on row
                // 1, rows 1 to 3 are covered.
                if (lastSelectedRow < _rowClicked)
                {
                    firstShiftCheckPosition = lastSelectedRow;
                    lastShiftCheckPosition = _rowClicked;
                }
            }
            if (itemEvent.ItemUID.Equals("morOrdrs") && lastSelectedRow >= 0)
            {
                if (itemEvent.ColUID.Equals("Close"))
                {
                    // Clicking a row that is already marked unmarks just that row and returns,
                    // whichever column it was marked in.
                    if (itemsToProcess.ContainsKey(lastSelectedRow)) { itemsToProcess.Remove(lastSelectedRow); return; }
                    var tupleToAdd = Tuple.Create(1, 0);
                    if (shiftValuePressed)
                    {
                        // A shift-click replaces the whole selection with the range, so marks
                        // outside it, Finish marks included, are dropped.
                        itemsToProcess.Clear();
                        for (int i = firstShiftCheckPosition; i <= lastShiftCheckPosition; i++)
                        {
                            itemsToProcess.Add(i, tupleToAdd);
                        }
                    }
                    else { itemsToProcess.Add(lastSelectedRow, tupleToAdd); }
                }
                if (itemEvent.ColUID.Equals("Finish"))
                {
                    // Works like the Close branch above, but records the finish flag instead.
                    if (itemsToProcess.ContainsKey(lastSelectedRow)) { itemsToProcess.Remove(lastSelectedRow); return; }
                    var tupleToAdd = Tuple.Create(0, 1);
                    if (shiftValuePressed)
                    {
                        itemsToProcess.Clear();
                        for (int i = firstShiftCheckPosition; i <= lastShiftCheckPosition; i++)
                        {
                            itemsToProcess.Add(i, tupleToAdd);
                        }
                    }
                    else { itemsToProcess.Add(lastSelectedRow, tupleToAdd); }
                }
            }
            if (itemEvent.ItemUID.Equals("cancel")) { form.Close(); }

            if (itemEvent.ItemUID.Equals("EnableFilt"))
            {
                itemEvent.CurrentForm.Freeze(true);

                try
                {
                    var currentForm = itemEvent.CurrentForm;
                    var item = currentForm.Items.Item("EnableFilt");
                    var text = (Button)item.Specific;

                    // Change the filter button
                    if ((text.Caption) == "Filtering") { text.Caption = "Disable filter"; }
                    else { text.Caption = "Filtering"; }
                    // The filter is opened by clicking emptyCfl with the grid disabled, then
                    // activating menu 4870.
                    Item emptyCfl = currentForm.Items.Item("emptyCfl");
                    var grid = (Item)(currentForm.Items.Item("morOrdrs"));

                    // Open the filter popup
                    try
                    {
                        emptyCfl.Click();
                        grid.Enabled = false;
                        emptyCfl.Click();
                        ConnectionHolder.Application.ActivateMenuItem("4870");
                        // Marks this form as filtered for the batch run. The popup that is now
                        // active is told which form opened it through triggerForm.
                        FormDataHolder.SetResource(itemEvent.CurrentForm.UniqueID, "filterGuard", true);
                        FormDataHolder.SetResource(ConnectionHolder.Application.Forms.ActiveForm.UniqueID, "triggerForm", currentForm.UniqueID);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // The grid is re-enabled only when the caption has returned to
                        // "Filtering". While a filter is on, the grid stays disabled.
                        if (text.Caption == "Filtering")
                        { grid.Enabled = true; }
                    }
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            if (itemEvent.ItemUID.Equals("morOrdrs"))
            {
                if (itemEvent.Row == -1)
                {
                    // A header click sets or clears the whole column. selectAll is shared by both
                    // columns, so clicking the Close header and then the Finish header clears
                    // Finish instead of setting it.
                    if (itemEvent.ColUID.Equals("Close"))
                    {
                        if (selectAll) { selectAll = !selectAll; FillColumnRows(itemEvent.ColUID, "Y"); }
                        else { FillColumnRows(itemEvent.ColUID, "N"); selectAll = !selectAll; }
                        // Update mode turns the form's item "1" into a save action, so the batch
                        // can be run.
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    if (itemEvent.ColUID.Equals("Finish"))
                    {
                        if (selectAll) { FillColumnRows(itemEvent.ColUID, "Y"); selectAll = !selectAll; }
                        else { FillColumnRows(itemEvent.ColUID, "N"); selectAll = !selectAll; }
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                        return;
                    }
                }
                else
                {
                    if (itemEvent.ColUID.Equals("Close"))
                    {
                        var grid = (form.Items.Item("morOrdrs").Specific as Grid);
                        var dataSource = itemEvent.CurrentForm.DataSources;
                        var dataTables = dataSource.DataTables;
                        var dt = dataTables.Item("morDT");
                        try
                        {
                            // For a shift range, every row whose Close cell reads "Y" and has no
                            // close date gets the company date. Visual rows are mapped to data
                            // rows first.
                            if (shiftValuePressed)
                            {
                                for (int i = firstShiftCheckPosition; i <= lastShiftCheckPosition; i++)
                                {
                                    int rowIndex = grid.GetDataTableRowIndex(i);
                                    var closeValue = dt.GetValue("Close", rowIndex);
                                    if (closeValue == "Y")
                                    {
                                        var finishDtValue = dt.GetValue("U_CloseDate", rowIndex);
                                        if (finishDtValue == null)
                                        {
                                            dt.SetValue("U_CloseDate", rowIndex, ConnectionHolder.GetCompanyDate());
                                        }
                                    }
                                }
                                return;
                            }
                            // A single click does the same fill for just the clicked row.
                            int CurrentRowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                            var val = dt.GetValue("Close", CurrentRowIndex);
                            if (val == "Y")
                            {
                                var finishDtValue = dt.GetValue("U_CloseDate", CurrentRowIndex);
                                if (finishDtValue == null)
                                {
                                    dt.SetValue("U_CloseDate", CurrentRowIndex, ConnectionHolder.GetCompanyDate());
                                }
                            }
                        }
                        finally
                        {
                            // The COM wrappers taken above are released even when a lookup throws.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid, dataSource, dataTables, dt);
                        }
                    }
                }
            }
        }

        #endregion OnItemPressedAfter

        /// <summary>
        /// Each call returns a new, empty manufacturing-order document from the factory. Callers
        /// load it with GetByKey before changing it.
        /// </summary>
        private IManufacturingOrder GetManufacturingOrderUdo()
        {
            return UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
        }

        #region OnMatrixLinkPressedBefore

        /// <summary>
        /// Opens the linked record for the pressed grid cell. The visual row is mapped to its data
        /// row, and SetBubbleEvent(false) stops the default link action.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.ItemUID.Equals("morOrdrs"))
            {  return;  }

            var grid = itemEvent.CurrentForm.Items.Item("morOrdrs").Specific as Grid;
            int ri = grid.GetDataTableRowIndex(itemEvent.Row);

            if (itemEvent.ColUID.Equals("DocEntry"))
            {
                var value = grid.DataTable.GetValue("DocEntry", ri);

                var Value = ConvertDynamicToString(value);
                FormOpener.OpenDocumentForm("DORBEFEN_6", Value, ObjectTypes.ManufacturingOrder);
                SetBubbleEvent(false);
            }

            // Both the DocEntry and DocNum links open the order by its DocEntry.
            if (itemEvent.ColUID.Equals("DocNum"))
            {
                var value = grid.DataTable.GetValue("DocEntry", ri);

                var Value = ConvertDynamicToString(value);
                FormOpener.OpenDocumentForm("DORBEFEN_6", Value, ObjectTypes.ManufacturingOrder);
                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID.Equals("U_ItemCode"))
            {
                var value = grid.DataTable.GetValue("U_ItemCode", ri);

                // Opens form 3073 and switches it to find mode. The item code is entered into
                // field "5" and item "1" is clicked to run the search.
                ConnectionHolder.Application.Menus.Item("3073").Activate();
                var frm = ConnectionHolder.Application.Forms.ActiveForm;

                frm.Freeze(true);
                frm.Mode = BoFormMode.fm_FIND_MODE;
                var itemCodeEditText = frm.Items.Item("5").Specific as EditText;
                itemCodeEditText.Value = value;
                (frm.Items.Item("1") as Item).Click();
                frm.Freeze(false);

                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID.Equals("U_BOMCode"))
            {
                var value = grid.DataTable.GetValue("U_BOMCode", ri);
                FormOpener.OpenMasterDataForm("DORBEFEN_2", value, true);
                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID.Equals("U_RtgCode"))
            {
                var value = grid.DataTable.GetValue("U_RtgCode", ri);
                FormOpener.OpenMasterDataForm("DORBEFEN_13", value, true);
                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID.Equals("U_Revision"))
            {
                var value = grid.DataTable.GetValue("U_Revision", ri);
                // The revision is first turned into a BOM Code, which is then opened.
                var cdValue = GetBomCodeByRouting(value);
                FormOpener.OpenMasterDataForm("DORBEFEN_2", cdValue, true);
                SetBubbleEvent(false);
            }
        }

        private string GetCodeForItemCode(object itemCodeValue)
        {
            CTRecordset record = null;
            try
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OBOM";
                qm.SetSimpleResultFields("Code");
                qm.SetSimpleWhereFields("U_ItemCode");
                record = qm.ExecuteSimpleParameters(string.Empty, itemCodeValue);
                if (record.RecordCount > 0)
                {
                    var value = record.Fields.Item("Code").Value;
                    return value.ToString();
                }
                return string.Empty;
            }
            finally
            {
                if (record != null)
                    record.CleanMemory();
            }
        }

        private string GetBomCodeByRouting(object routingValue)
        {
            CTRecordset record = null;
            try
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OBOM";
                qm.SetSimpleResultFields("Code");
                qm.SetSimpleWhereFields("U_Revision");
                record = qm.ExecuteSimpleParameters(string.Empty, routingValue);
                return record.Fields.Item("Code").Value;
            }
            finally
            {
                if (record != null)
                    record.CleanMemory();
            }
        }

        /// <summary>
        /// The value must convert to int, for example 42 becomes "42". A fractional or text value
        /// would not give a DocEntry string.
        /// </summary>
        private string ConvertDynamicToString(dynamic dynamic)
        {
            return ((int)dynamic).ToString();
        }

        /// <summary>
        /// rowNum is 1-based for CommonSetting, so callers pass a visual row + 1.
        /// </summary>
        private void SetCellEditable(int rowNum, int columnNum, bool isEditable, CommonSetting commonSettings)
        {
            commonSettings.SetCellEditable(rowNum, columnNum, isEditable);
        }

        private bool GetEditableStateForCell(int rowNum, int colNum, CommonSetting commonSettings)
        {
            return commonSettings.GetCellEditable(rowNum, colNum);
        }

        private CommonSetting GetGridCommonSettings(Form form, string gridUid)
        {
            return (form.Items.Item(gridUid).Specific as Grid).CommonSetting;
        }

        /// <summary>
        /// Builds one status-bar warning by placing each count into its translated message and
        /// joining the three results in order.
        /// </summary>
        private void ShowSummaryInformation(int closedNum, int finishedNum, int closedAndFinished)
        {
            var closedStr = Translation.GetTranslatedMessage("DORBEFEN_MOR_CLOSED");
            var finishedStr = Translation.GetTranslatedMessage("DORBEFEN_MOR_FINISHED");
            var closedAndFinishedStr = Translation.GetTranslatedMessage("DORBEFEN_MOR_CLOSED_AND_FINISHED");
            var closeFinalStr = string.Format(closedStr, closedNum);
            finishedStr = string.Format(finishedStr, finishedNum);
            closedAndFinishedStr = string.Format(closedAndFinishedStr, closedAndFinished);
            var resultStr = closeFinalStr + finishedStr + closedAndFinishedStr;
            ConnectionHolder.Application.StatusBar.SetText(resultStr, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// Loads the order by taking DocEntry straight from data table row i, with no
        /// visual-to-data mapping.
        /// </summary>
        private void GetConcreteManufacturingOrder(IManufacturingOrder udo, DataTable dt, int i)
        {
            var morDocEntry = GetManufacturingOrderDocNum(dt, i);
            GetConcreteManufacturingOrderHelper(udo, morDocEntry);
        }

        /// <summary>
        /// Loads the order for visual row i. The row is first mapped to its data row, so it stays
        /// correct after the grid is sorted.
        /// </summary>
        private void GetConcreteManufacturingOrderEx(IManufacturingOrder udo, SAPbouiCOM.Grid grid, int i)
        {
            var morDocEntry = GetManufacturingOrderDocNumEx(grid, i);
            GetConcreteManufacturingOrderHelper(udo, morDocEntry);
        }

        private string GetManufacturingOrderDocNum(DataTable dt, int i)
        {
            var dataCells = dt.Columns.Item("DocEntry").Cells;
            return dataCells.Item(i).Value.ToString();
        }

        /// <summary>
        /// The mapping matters after sorting: visual row 0 can be data row 5, and reading data row
        /// 0 would load another order.
        /// </summary>
        private string GetManufacturingOrderDocNumEx(SAPbouiCOM.Grid grid, int i)
        {
            var rowIndex = grid.GetDataTableRowIndex(i);
            var dataCells = grid.DataTable.Columns.Item("DocEntry").Cells;
            return dataCells.Item(rowIndex).Value.ToString();
        }

        private static void GetConcreteManufacturingOrderHelper(IManufacturingOrder udo, string morDocEntry)
        {
            udo.GetByKey(morDocEntry);
        }

        /// <summary>
        /// Sets every editable row of one checkbox column to value ("Y" or "N") on the active form.
        /// The selection map, keyed by visual row, is updated to match, and rows marked to close
        /// get a date when theirs is blank.
        /// </summary>
        private void FillColumnRows(string columnUid, string value)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            form.Freeze(true);
            var grid = form.Items.Item("morOrdrs").Specific as Grid;
            var dt = grid.DataTable;
            var dataCells = dt.Columns.Item(columnUid).Cells;
            var rowsCount = dataCells.Count;
            for (int numerator = 0; numerator < rowsCount; numerator++)
            {
                int rowIdx = grid.GetDataTableRowIndex(numerator);
                // Editability is checked by visual row + 1. This matches how rows are locked in
                // OnItemPressedBefore.
                var editable = IsCellEditable(grid, numerator + 1, columnUidcolumnNumberDictionary[columnUid]);
                if (editable)
                {
                    if (columnUid.Equals("Close"))
                    {
                        // Clearing Close removes only entries that carry the close flag, so rows
                        // marked to finish keep their mark.
                        if (value.Equals("n", StringComparison.OrdinalIgnoreCase)) { if (itemsToProcess.ContainsKey(numerator) && itemsToProcess[numerator].Item1 == 1) itemsToProcess.Remove(numerator); }
                        else if (value.Equals("y", StringComparison.OrdinalIgnoreCase))
                        {
                            // A row already marked to finish keeps its finish-only entry when
                            // Close is set for all rows.
                            if (!itemsToProcess.ContainsKey(numerator))
                            {
                                itemsToProcess.Add(numerator, Tuple.Create(1, 0));
                            }

                            var rowIndex = grid.GetDataTableRowIndex(numerator);
                            var finishDtValue = dt.GetValue("U_CloseDate", rowIndex);
                            if (finishDtValue == null)
                            {
                                dt.SetValue("U_CloseDate", rowIndex, ConnectionHolder.GetCompanyDate());
                            }
                        }
                    }
                    else if (columnUid.Equals("Finish"))
                    {
                        // Clearing Finish removes the row's entry whatever flag it carries.
                        if (value.Equals("n", StringComparison.OrdinalIgnoreCase)) itemsToProcess.Remove(numerator);
                        else if (value.Equals("y", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!itemsToProcess.ContainsKey(numerator))
                            {
                                itemsToProcess.Add(numerator, Tuple.Create(0, 1));
                            }
                        }
                    }
                    // The cell is written at the data row, while the map is keyed by the visual
                    // row numerator.
                    dataCells.Item(rowIdx).Value = value;
                }
            }
            form.Freeze(false);
        }

        /// <summary>
        /// rowNumber is 1-based, and columnNumber comes from the CommonSetting numbering set up in
        /// the constructor.
        /// </summary>
        private bool IsCellEditable(Grid grid, int rowNumber, int columnNumber)
        {
            return grid.CommonSetting.GetCellEditable(rowNumber, columnNumber);
        }

        /// <summary>
        /// Only an exact "Y" counts as on. Any other value, "y" included, returns false.
        /// </summary>
        private bool IsFieldSetOn(DataCells dataCells, int i)
        {
            var value = dataCells.Item(i).Value;
            if (value.Equals("Y"))
                return true;
            return false;
        }

        #endregion OnMatrixLinkPressedBefore

        #region OnDoubleClickAfter

        /// <summary>
        /// Double-clicking any column other than Close or Finish sorts the grid by it, switching
        /// between ascending and descending. The marks are kept with their orders through the sort.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("morOrdrs"))
            {
                var form = itemEvent.CurrentForm;
                var grid = form.Items.Item("morOrdrs").Specific as Grid;
                if (itemEvent.ColUID.Equals("Close") || itemEvent.ColUID.Equals("Finish"))
                {
                    return;
                }
                var gridColumn = grid.Columns.Item(itemEvent.ColUID);
                // Selections are held by data row during the sort and then keyed by their new
                // visual rows.
                var selectedByDataRow = itemsToProcess.ToDictionary(x => grid.GetDataTableRowIndex(x.Key), x => x.Value);
                // The sort order flips before it is applied, so the first double-click after
                // opening sorts descending.
                gridSortType = (gridSortType == BoGridSortType.gst_Ascending) ? BoGridSortType.gst_Descending : BoGridSortType.gst_Ascending;
                gridColumn.TitleObject.Sort(gridSortType);
                itemsToProcess.Clear();
                // For example, a mark on visual row 0 at data row 5 moves to visual row 3 if data
                // row 5 is shown third after the sort.
                for (int v = 0; v < grid.Rows.Count; v++)
                {
                    int dataRow = grid.GetDataTableRowIndex(v);
                    if (selectedByDataRow.ContainsKey(dataRow)) itemsToProcess.Add(v, selectedByDataRow[dataRow]);
                }
            }
        }

        #endregion OnDoubleClickAfter

        #region OnFormCloseAfter

        /// <summary>
        /// Drops every mark so a reopened form starts with an empty selection.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemsToProcess.Clear();
        }

        #endregion OnFormCloseAfter

        #region HandleEvent

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx is "DORBEFEN_MORC".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_MORC");
        }

        #endregion HandleEvent

    }
}
