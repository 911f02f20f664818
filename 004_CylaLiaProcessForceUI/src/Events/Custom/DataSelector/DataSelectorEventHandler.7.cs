/*
 * Drives the SAP Business One data selector form. It finds and selects grid rows as the user types
 * into findTbx, turns cell clicks into whole-row selections, and confirms the choice through the
 * select button, the Enter key or a double click. Each confirming path maps grid rows to data
 * table indexes with GetDataTableRowIndex and passes them to DataSelectorForm.SetValues. It then
 * copies DataSelectorForm.Values to the form's entry in DataSelectorHolder.Representations or to
 * the shared DataSelectorHolder.Values, and hides and closes the form. Grid sorting records the
 * sort column in the SortColUID user data source, which later searches read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    /// <summary>
    /// The handler is bound to the DORBEFEN_DataSelector event key, and HandleEvent further limits
    /// it to forms of that FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_DataSelector")]
    internal class DataSelectorEventHandler : ApplicationItemEvent
    {
        public DataSelectorEventHandler()
        {
            // Each handler instance starts with an empty selectedRows list.
            selectedRows = new List<int>();
        }

        [Log]
        public static void PassEvent(Form frm, List<int> rowNumbers)
        {
            // A form registered in Representations gets its own result slot keyed by its UniqueID.
            // Any other form writes to the single shared DataSelectorHolder.Values instead.
            if (CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
            {
                // SetValues is called before Values is read, so the copy made on the next line
                // reflects these rowNumbers.
                DataSelectorForm.SetValues(rowNumbers);
                DataSelectorHolder.Representations[frm.UniqueID].Values = DataSelectorForm.Values;
            }
            else
            {
                DataSelectorForm.SetValues(rowNumbers);
                DataSelectorHolder.Values = DataSelectorForm.Values;
            }
            frm.Visible = false;
            frm.Close();
        }

        /// <summary>
        /// Returns the grid row position, not the data table index, of the first row whose
        /// searchByColumn value matches textToFind, or -1. An exact case-insensitive match anywhere
        /// wins over a prefix match. For example, with rows "Ab", "abc" and the text "abc", the
        /// first pass matches position 1. With the text "ab", the first pass matches position 0.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            var rows = grid.Rows;
            var dataTable = grid.DataTable;

            try
            {
                var rowFound = false;
                var rowsCount = rows.Count;
                var rowNumber = 0;

                // An empty grid returns -1 at once, because the do-while below would otherwise
                // read row 0 before checking the count.
                if (rowsCount == 0)
                    return -1;

                do
                {
                    // rowNumber is the visible grid position, which can differ from the data table
                    // row after sorting, so each read goes through GetDataTableRowIndex.
                    // Convert.ToString turns a null cell into an empty string.
                    var rowIndex = grid.GetDataTableRowIndex(rowNumber++);

                    rowFound = Convert.ToString(dataTable.GetValue(searchByColumn, rowIndex))
                        .Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                }
                while (!rowFound && rowNumber < rowsCount);

                // This is the second pass, a case-insensitive prefix match run from the top only
                // when no exact match exists. An empty textToFind matches the first row here
                // unless an empty cell matched exactly before.
                if (!rowFound)
                {
                    rowNumber = 0;
                    while (!rowFound && rowNumber < rowsCount)
                    {
                        var rowIndex = grid.GetDataTableRowIndex(rowNumber++);

                        rowFound = Convert.ToString(dataTable.GetValue(searchByColumn, rowIndex))
                            .StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                    }
                }

                // rowNumber was already advanced past the matching row, so one is subtracted. A
                // match at position 2 leaves rowNumber at 3 and returns 2.
                return rowFound ? rowNumber - 1 : -1;
            }
            finally
            {
                // The finally block also runs on the early -1 return, so rows and dataTable are
                // released on every path.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
            }
        }

        [Log]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Events for a UID that is no longer among the application's open forms are
                // ignored.
                if (!FormExists(FormUID))
                    return;

                var form = itemEvent.CurrentForm;

                // Every key released in findTbx reruns the whole search with the box's full
                // current text.
                if (itemEvent.ItemUID == "findTbx")
                {
                    var items = form.Items;
                    var grid = (Grid)items.Item("grid").Specific;
                    var columns = grid.Columns;
                    var rowHeader = (GridColumn)columns.Item("RowsHeader");
                    var findTbx = (EditText)items.Item("findTbx").Specific;

                    try
                    {
                        var sortedColumnName = GetSortedColumnName(form);
                        var findColumnName = GetFindColumnName(form);
                        // The column the grid is sorted by takes priority. When SortColUID is
                        // empty, the column named in FndColUID is searched instead.
                        var selectedRowIndex = GetFirstFindIndex(grid, findTbx.Value, string.IsNullOrEmpty(sortedColumnName) ? findColumnName : sortedColumnName);

                        try
                        {
                            // A negative index means no match, and the current selection stays
                            // unchanged. Clicking the row header at the found position selects
                            // that row.
                            if (selectedRowIndex >= 0)
                                rowHeader.Click(selectedRowIndex, false, 0);
                        }
                        catch (Exception)
                        {
                            
                        }
                    }
                    finally
                    {
                        // The COM wrappers obtained above are released here whether the search
                        // succeeded or threw.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rowHeader);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(findTbx);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!FormExists(FormUID))
                    return;

                var form = itemEvent.CurrentForm;

                // For selectBtn, the grid selection is turned into data table indexes and handed
                // to PassEvent, which stores them and closes the form.
                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        var rowNumbers = GetSelectedRowNumbers(form);

                        // With nothing selected, a translated error is shown on the status bar and
                        // the form stays open.
                        if (rowNumbers.Count > 0)
                            PassEvent(form, rowNumbers);
                        else
                            ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading or passing the selection is reported on the
                        // status bar together with the exception text, and the form stays open.
                        ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                else if(itemEvent.ItemUID == "cancelBtn")
                {
                    // Cancel closes the form without writing anything to DataSelectorHolder.
                    form.Visible = false;
                    form.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the after-phase of a user click on a grid cell with a non-negative row
                // outside the RowsHeader column qualifies. It is forwarded as a RowsHeader click
                // on the same row, so clicking any cell selects the whole row.
                if (itemEvent.EventType == BoEventTypes.et_CLICK &&
                    !itemEvent.InnerEvent &&
                    !itemEvent.BeforeAction &&
                    itemEvent.ColUID != "RowsHeader" &&
                    itemEvent.Row >= 0 &&
                    itemEvent.ItemUID == "grid")
                {
                    var form = itemEvent.CurrentForm;
                    ((Grid)form.Items.Item("grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row, false, 0);
                }
            }
            catch (Exception ex)
            {
                throw;

            }
        }

        /// <summary>
        /// Scans the application's open forms one by one and returns true on the first form whose
        /// UniqueID equals FormUid.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            System.Collections.IEnumerator enumerator = ConnectionHolder.Application.Forms.GetEnumerator();

            while (enumerator.MoveNext())
            {
                // Entries that do not cast to Form become null and are skipped.
                Form form = enumerator.Current as Form;

                if (form != null && form.UniqueID == FormUid)
                {
                    return true;
                }
            }

            return false;
        }

        //Uzyta wy³¹cznie do ustawienia "BubbleEvent=false" - inaczej DataSelector wyœwietla brzydki komunikat o b³êdzie, który u¿ytkownika wprowadza w konfuzje
        [Log]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only clicks on the row header of a grid data row are examined. Other clicks pass
            // through untouched.
            try
            {
                if (itemEvent.ItemUID == "grid" &&
                    itemEvent.Row >= 0 &&
                    itemEvent.ColUID == "RowsHeader")
                {
                    // A row that is not a leaf of the grid's row tree has its click cancelled by
                    // setting BubbleEvent to false, so only leaf rows can be selected through the
                    // header.
                    if (!((Grid)ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific).Rows.IsLeaf(itemEvent.Row))
                        SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;

            }
        }

        [Log]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A double click on a grid data row confirms just that row, bypassing the current
                // multi-row selection.
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        var grid = (Grid)form.Items.Item("grid").Specific;
                        // The clicked grid position is mapped to its data table index, so the list
                        // always holds exactly one entry.
                        var rowNumbers = new List<int> { grid.GetDataTableRowIndex(itemEvent.Row) };

                        if (rowNumbers.Count > 0)
                        {
                            // The destination rule matches PassEvent: the form's own
                            // representation if one is registered, otherwise the shared holder.
                            if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                            {
                                DataSelectorForm.SetValues(rowNumbers);
                                DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                            }
                            else
                            {
                                DataSelectorForm.SetValues(rowNumbers);
                                DataSelectorHolder.Values = DataSelectorForm.Values;
                            }
                            form.Visible = false;
                            form.Close();
                        }
                        else
                            ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;

            }
        }

        [Log]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Before the form closes, the rows of its dataTable data source are cleared.
                itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
            }
            catch (Exception ex)
            {
                throw;

            }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;

            }
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;

            }
        }

        [Log]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // CharPressed 13 is the Enter key. Pressed anywhere on the form, it confirms the
            // current grid selection the way selectBtn does.
            if (itemEvent.CharPressed == 13)
            {
                var frm = itemEvent.CurrentForm;
                try
                {
                    // The same no-selection and exception handling as for selectBtn applies,
                    // leaving the form open in both cases.
                    var rowNumbers = GetSelectedRowNumbers(frm);

                    if (rowNumbers.Count > 0)
                    {
                        if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                        {
                            DataSelectorForm.SetValues(rowNumbers);
                            DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                        }
                        else
                        {
                            DataSelectorForm.SetValues(rowNumbers);
                            DataSelectorHolder.Values = DataSelectorForm.Values;
                        }
                        frm.Visible = false;
                        frm.Close();
                    }
                    else
                        ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        [Log]
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // After the user sorts the grid, the sorted column's UID is stored in SortColUID,
                // so later findTbx searches target that column.
                var dataSources = itemEvent.CurrentForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var sortColUIDDataSource = userDataSources.Item("SortColUID");

                try
                {
                    sortColUIDDataSource.Value = itemEvent.ColUID;
                }
                finally
                {
                    // The data source wrappers are released, and the base handler still runs even
                    // if setting the value threw.
                    Memory.ReleaseComObject(sortColUIDDataSource, userDataSources, dataSources);

                    base.OnGridSortAfter(FormUID, ref itemEvent);
                }
            }
            catch (Exception ex)
            {
                throw;

            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from the DORBEFEN_DataSelector form type are handled here.
                return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
            }
            catch (Exception ex)
            {
                throw;

            }
        }

        /// <summary>
        /// Collects the selected grid rows in selection order and converts each one to its data
        /// table index. Distinct drops repeats and keeps the first occurrence, so selecting grid
        /// rows 4 then 1 yields their two indexes in that order. No selection gives an empty list.
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            var items = new List<int>();
            var grid = (Grid)form.Items.Item("grid").Specific;
            var rows = grid.Rows;
            var selectedRows = rows.SelectedRows;

            try
            {
                for (var i = 0; i < selectedRows.Count; i++)
                    items.Add(grid.GetDataTableRowIndex(selectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
            }
            finally
            {
                Memory.ReleaseComObject(selectedRows, rows);
            }

            return items.Distinct().ToList();
        }

        /// <summary>
        /// Reads the FndColUID user data source, which is the search column used when no sort
        /// column is recorded.
        /// </summary>
        private string GetFindColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }

        /// <summary>
        /// Reads the SortColUID value written by OnGridSortAfter. It stays empty until the grid has
        /// been sorted.
        /// </summary>
        private string GetSortedColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("SortColUID").Value;
        }
    }
}
