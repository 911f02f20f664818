/*
 * Handles events of the data selector form. The user can find a row by typing, and can choose rows
 * with the select button, Enter or a double-click. Chosen grid positions are turned into data
 * table row indexes and passed to DataSelectorForm.SetValues. The resulting
 * DataSelectorForm.Values are stored either in DataSelectorHolder.Representations, under the
 * form's UniqueID, or in the shared DataSelectorHolder.Values, and then the form is hidden and
 * closed. Sorting writes the sorted column into the "SortColUID" user data source, which the find
 * search prefers over "FndColUID".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    [EnableEvent("DORBEFEN_DataSelector")]
    internal partial class DataSelectorEventHandler : ApplicationItemEvent
    {
        public DataSelectorEventHandler() : base()
        {
            // Starts with an empty list, so the handler holds no selection before any event
            // arrives.
            selectedRows = new List<int>();
        }

        /// <summary>
        /// SetValues must run before Values is read, because Values is taken from DataSelectorForm
        /// right after the call. A form registered in Representations keeps its own result; any
        /// other form writes to the shared holder. The row numbers are expected to be data table
        /// indexes, not visual grid positions.
        /// </summary>
        public static void PassEvent(Form frm, List<int> rowNumbers)
        {
            if (DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
            {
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
        /// Makes two passes over the visible rows and returns the visual position of the first hit,
        /// or -1. The first pass looks for a case-insensitive exact match and the second for a
        /// case-insensitive prefix match. For example, with rows "AB" and "A", searching "a"
        /// returns 1 from the exact pass. With rows "AB" and "AC" it returns 0 from the prefix
        /// pass. An empty search text matches the first row through StartsWith.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            GridRows gridRows = grid.Rows;
            DataTable dataTable = grid.DataTable;
            bool found;
            try
            {
                found = false;
                int rowCount = gridRows.Count;
                int position = 0;
                if (rowCount == 0)
                    return -1;
                do
                {
                    // Sorting can reorder the grid, so each visual position is mapped to its data
                    // table row before the value is read.
                    int currentRowPosition = grid.GetDataTableRowIndex(position++);
                    found = Convert.ToString(dataTable.GetValue(searchByColumn, currentRowPosition)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                } while (!found && position < rowCount);

                if (!found)
                {
                    position = 0;
                    while (!found && position < rowCount)
                    {
                        // This pass runs only when no exact match exists, so an exact match
                        // further down wins over an earlier prefix match.
                        found = Convert.ToString(dataTable.GetValue(searchByColumn, grid.GetDataTableRowIndex(position++))).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                    }
                }

                if (found)
                    return position - 1;
                return -1;
            }
            finally
            {
                // The COM wrappers taken at the start are released even when the search throws.
                Memory.ReleaseComObject(gridRows);
                Memory.ReleaseComObject(dataTable);
            }
        }

        /// <summary>
        /// Runs after each key press in the find box and selects the first matching row by clicking
        /// its row header. This makes incremental typing move the selection.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!FormExists(FormUID))
                return;
            Form form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "findTbx")
            {
                Items items = form.Items;
                Grid grd = (Grid)items.Item("grid").Specific;
                GridColumns gridColumns = grd.Columns;
                GridColumn gridColumn = gridColumns.Item("RowsHeader");
                EditText tbx = (EditText)items.Item("findTbx").Specific;
                try
                {
                    var columnNameOnWhichSortingIsapplied = GetSortedColumnName(form);
                    var columnNameOnWhichFindIsapplied = GetFindColumnName(form);
                    // The sorted column is searched when a sort has been recorded; otherwise the
                    // configured find column is used.
                    var searchByColumnName = string.IsNullOrEmpty(columnNameOnWhichSortingIsapplied) ? columnNameOnWhichFindIsapplied : columnNameOnWhichSortingIsapplied;

                    int tbxValueIndex = GetFirstFindIndex(grd, tbx.Value, searchByColumnName);
                    try
                    {
                        // The index is a visual position, which is what the header click expects.
                        // Any failure of the click is swallowed, so typing never reports an error.
                        if (tbxValueIndex >= 0)
                            gridColumn.Click(tbxValueIndex, false, 0);
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(gridColumn);
                    Memory.ReleaseComObject(gridColumns);
                    Memory.ReleaseComObject(grd);
                    Memory.ReleaseComObject(tbx);
                    Memory.ReleaseComObject(items);
                }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!FormExists(FormUID))
                return;
            Form form = itemEvent.CurrentForm;

            // Stores the selected rows and closes the form, or shows an error when nothing is
            // selected. The return below keeps the cancel branch from being tested.
            if (itemEvent.ItemUID == "selectBtn")
            {
                try
                {
                    List<int> rows = GetSelectedRowNumbers(form);
                    if (rows.Count > 0)
                        PassEvent(form, rows);
                    else
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                return;
            }

            // Cancel closes the form without writing any values to DataSelectorHolder.
            if (itemEvent.ItemUID == "cancelBtn")
            {
                form.Visible = false;
                form.Close();
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A real, after-action click on a data cell of the grid is turned into a click on that
            // row's header. This way clicking anywhere in a row selects the whole row.
            if (itemEvent.EventType == BoEventTypes.et_CLICK && !itemEvent.InnerEvent && !itemEvent.BeforeAction && itemEvent.ColUID != "RowsHeader" && itemEvent.Row >= 0 && itemEvent.ItemUID == "grid")
            {
                Form form = itemEvent.CurrentForm;
                ((GridColumn)((Grid)form.Items.Item("grid").Specific).Columns.Item("RowsHeader")).Click(itemEvent.Row, false, 0);
            }
        }

        /// <summary>
        /// Events can arrive for a form that is no longer open; handlers that call this return
        /// early for such forms.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            foreach (object obj in ConnectionHolder.Application.Forms)
            {
                if (obj is Form && ((Form)obj).UniqueID == FormUid)
                    return true;
            }
            return false;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Cancels row-header clicks on rows that are not leaves, such as group rows, so only
            // data rows can be selected.
            if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0 && itemEvent.ColUID == "RowsHeader" && !((Grid)ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific).Rows.IsLeaf(itemEvent.Row))
                SetBubbleEvent(false);
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
            {
                try
                {
                    Form form = itemEvent.CurrentForm;
                    // A double-click chooses just the clicked row, mapped to its data table index,
                    // and replaces any multi-row selection.
                    List<int> rows = new List<int> { ((Grid)form.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row) };
                    if (rows.Count > 0)
                    {
                        if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                        {
                            DataSelectorForm.SetValues(rows);

                            DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                        }
                        else
                        {
                            DataSelectorForm.SetValues(rows);

                            DataSelectorHolder.Values = DataSelectorForm.Values;
                        }

                        form.Visible = false;
                        form.Close();
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        /// <summary>
        /// Empties the form's data table before the form closes.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Enter (character code 13) confirms the current selection in the same way as the
            // select button.
            if (itemEvent.CharPressed == 13)
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    List<int> rows = GetSelectedRowNumbers(form);
                    if (rows.Count > 0)
                    {
                        if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                        {
                            DataSelectorForm.SetValues(rows);

                            DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                        }
                        else
                        {
                            DataSelectorForm.SetValues(rows);

                            DataSelectorHolder.Values = DataSelectorForm.Values;
                        }

                        form.Visible = false;
                        form.Close();
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        /// <summary>
        /// Saves the column last sorted on so that later find searches use it.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            DataSource dataSources = itemEvent.CurrentForm.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("SortColUID");
            try
            {
                userDataSource.Value = itemEvent.ColUID;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource, userDataSources, dataSources);
                // Called in the finally block, so the base handling runs even if writing the value
                // throws.
                base.OnGridSortAfter(FormUID, ref itemEvent);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of the data selector type are handled here.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
            return result;
        }

        /// <summary>
        /// Reads the selected rows in selection order, maps each to its data table index and drops
        /// duplicates. Distinct keeps the first occurrence, so selecting visual rows 3 then 1
        /// yields their data indexes in that order.
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            List<int> numbers = new List<int>();

            Grid grid = (Grid)form.Items.Item("grid").Specific;

            for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
            {
                numbers.Add(grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
            }

            return numbers.Distinct().ToList();
        }

        private string GetFindColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }

        /// <summary>
        /// An empty value here makes the find fall back to the "FndColUID" column.
        /// </summary>
        private string GetSortedColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("SortColUID").Value;
        }
    }
}
