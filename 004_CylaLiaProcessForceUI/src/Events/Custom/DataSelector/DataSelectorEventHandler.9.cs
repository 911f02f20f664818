/*
 * Handles the events of a data-selection form, which holds a grid, a find text box and select and
 * cancel buttons. Selected grid rows are turned into DataTable row indices and passed to
 * DataSelectorForm.SetValues. The resulting DataSelectorForm.Values is stored either in the
 * DataSelectorHolder.Representations entry for the form's UniqueID or, if there is none, in
 * DataSelectorHolder.Values, and then the form is hidden and closed. Typing in the find box moves
 * the selection to the first matching row, in the column last sorted or else in the find column.
 * Clicks on data cells are turned into row-header clicks, and row-header clicks on non-leaf rows
 * are cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    [EnableEvent("DORBEFEN_DataSelector")]
    internal partial class DataSelectorEventHandler : ApplicationItemEvent
    {
        public DataSelectorEventHandler()
        {
            // Each handler instance starts with an empty selectedRows list.
            selectedRows = new List<int>();
        }

        /// <summary>
        /// Results always go through DataSelectorForm.SetValues before DataSelectorForm.Values is
        /// read, because Values is read straight after that call. A form registered in
        /// Representations gets its own entry, and any other form writes the single
        /// DataSelectorHolder.Values slot.
        /// </summary>
        public static void PassEvent(Form frm, List<int> rowNumbers)
        {
            if (DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
            {
                DataSelectorForm.SetValues(rowNumbers);
                DataSelectorHolder.Representations[frm.UniqueID].Values =
                    DataSelectorForm.Values;
            }
            else
            {
                DataSelectorForm.SetValues(rowNumbers);
                DataSelectorHolder.Values = DataSelectorForm.Values;
            }

            // The form is hidden before Close is called, so it is no longer shown while
            // OnFormCloseBefore clears its data table.
            frm.Visible = false;
            frm.Close();
        }

        /// <summary>
        /// Returns a visual grid row index, not a DataTable index, or -1 if no row matches. An
        /// exact case-insensitive match anywhere in the grid wins over a prefix match. For example,
        /// with rows "Apple", "app" and "Application" and the text "app", the first pass skips row
        /// 0 and matches row 1, and the method returns 1 rather than the earlier prefix match at
        /// row 0.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            var gridRows = grid.Rows;
            var dt = grid.DataTable;

            try
            {
                var found = false;
                var fRows = gridRows.Count;
                var i = 0;

                if (fRows == 0)
                    return -1;

                // Each grid row is mapped through GetDataTableRowIndex, so the search follows the
                // visible order after sorting or grouping.
                do
                {
                    var dtRow = grid.GetDataTableRowIndex(i++);
                    found = Convert.ToString(dt.GetValue(searchByColumn, dtRow)).Equals(textToFind,
                        StringComparison
                            .InvariantCultureIgnoreCase);
                } while (!found && i < fRows);

                // The counter is reset so that the prefix pass scans again from the first row.
                if (!found)
                    i = 0;

                while (!found && i < fRows)
                {
                    var dtRow = grid.GetDataTableRowIndex(i++);
                    found = Convert.ToString(dt.GetValue(searchByColumn, dtRow))
                        .StartsWith(
                            textToFind,
                            StringComparison
                                .InvariantCultureIgnoreCase);
                }

                if (found)
                {
                    // Both loops increment i after reading a row, so i is one past the matching
                    // row.
                    return i - 1;
                }

                return -1;
            }
            finally
            {
                // Only the Rows collection and the DataTable fetched here are released, and the
                // caller still owns the grid.
                Memory.ReleaseComObject(gridRows);
                Memory.ReleaseComObject(dt);
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Key events can still arrive for a form that is no longer open, so the handler does
            // nothing unless the form is found among the application's open forms.
            if (!FormExists(FormUID))
                return;

            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "findTbx")
            {
                Items items = form.Items;
                Grid grid = items.Item("grid").Specific;
                GridColumns columns = grid.Columns;
                GridColumn rowHeaderColumn = columns.Item("RowsHeader");

                EditText findTextBox = items.Item("findTbx")
                    .Specific;

                try
                {
                    // A column recorded by OnGridSortAfter takes priority, and the FndColUID
                    // column is used only while no sort column is stored.
                    var sortedColumnName =
                        GetSortedColumnName(form);
                    var foundColumnName =
                        GetFindColumnName(form);

                    var i = GetFirstFindIndex(
                        grid,
                        findTextBox.Value,
                        string.IsNullOrEmpty(sortedColumnName)
                            ? foundColumnName
                            : sortedColumnName);

                    try
                    {
                        // Clicking the row header at the found visual index selects that whole
                        // row. Exceptions from the click are ignored, so typing never shows an
                        // error.
                        if (i >= 0)
                            rowHeaderColumn.Click(i);
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rowHeaderColumn);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(grid);
                    Memory.ReleaseComObject(findTextBox);
                    Memory.ReleaseComObject(items);
                }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!FormExists(FormUID))
                return;

            var form = itemEvent.CurrentForm;

            // The select button passes on the selected rows and closes the form. With no
            // selection, it shows a translated error in the status bar and the form stays open.
            if (itemEvent.ItemUID == "selectBtn")
            {
                try
                {
                    var rowNumbers =
                        GetSelectedRowNumbers(form);

                    if (rowNumbers.Count > 0)
                        PassEvent(form, rowNumbers);
                    else
                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage(
                                "DORBEFEN_DataSelectorEventNoRowSelected"),
                            BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        $"{Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}",
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }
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
            // A click on a data cell of a real row is re-issued as a click on that row's header,
            // so the whole row is selected. Leaving out RowsHeader clicks keeps the re-issued
            // click from running this branch again.
            if (itemEvent.EventType == BoEventTypes.et_CLICK
                && !itemEvent.InnerEvent &&
                !itemEvent.BeforeAction &&
                itemEvent.ColUID != "RowsHeader" &&
                itemEvent.Row >= 0 && itemEvent.ItemUID == "grid")
            {
                var form = itemEvent.CurrentForm;
                var grid = (Grid)form.Items.Item("grid").Specific;
                var gridColumn = grid.Columns.Item("RowsHeader");

                gridColumn.Click(itemEvent.Row);
            }
        }

        /// <summary>
        /// Returns true when any open application form has the given UniqueID.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            foreach (var item in ConnectionHolder.Application.Forms)
            {
                var frm = item as Form;
                if (frm != null && frm.UniqueID == FormUid)
                    return true;
            }

            return false;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID != "grid")
                return;

            if (itemEvent.Row < 0)
                return;

            // Only row-header clicks are checked here, and data-cell clicks pass through to
            // OnClickAfter.
            if (itemEvent.ColUID != "RowsHeader")
                return;

            Grid rows = ConnectionHolder.Application
                .Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific;
            // On non-leaf rows, such as group rows of a grouped grid, the header click is
            // cancelled, so only leaf rows can be selected.
            if (!rows.Rows.IsLeaf(itemEvent.Row))
                SetBubbleEvent(false);
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID != "grid")
                return;

            if (itemEvent.Row < 0)
                return;

            try
            {
                var form = itemEvent.CurrentForm;
                // A double-click picks only the clicked row, whatever else is selected.
                // itemEvent.Row is mapped to its DataTable row, as the select button and Enter do.
                var grid = (Grid)form.Items.Item("grid").Specific;
                // The list always holds exactly one index, and it is stored the same way as in
                // PassEvent, keyed by the FormUID argument.
                var rowNumbers = new List<int> { grid.GetDataTableRowIndex(itemEvent.Row) };

                if (rowNumbers.Count > 0)
                {
                    if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                    {
                        DataSelectorForm.SetValues(rowNumbers);
                        DataSelectorHolder.Representations[FormUID].Values =
                            DataSelectorForm.Values;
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
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_DataSelectorEventNoRowSelected"),
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    $"{Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}",
                    BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clears the form's "dataTable" before the form closes, on every close path, including
            // cancel.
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
            // CharPressed 13 is the Enter key. Pressing it anywhere on the form confirms the
            // current selection, in the same way as the select button.
            if (itemEvent.CharPressed == 13)
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    var rowNumbers =
                        GetSelectedRowNumbers(form);

                    if (rowNumbers.Count > 0)
                    {
                        if (DataSelectorHolder.Representations.ContainsKey(
                            FormUID))
                        {
                            DataSelectorForm.SetValues(rowNumbers);
                            DataSelectorHolder.Representations[FormUID]
                                .Values = DataSelectorForm.Values;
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
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage(
                                "DORBEFEN_DataSelectorEventNoRowSelected"),
                            BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                    }
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        $"{Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}",
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var dataSources = itemEvent.CurrentForm.DataSources;

            var userDataSources = dataSources.UserDataSources;

            var sortColDs = userDataSources.Item("SortColUID");

            try
            {
                // Records the sorted column's UID, so later find-box searches run on the column
                // the user sorted by.
                sortColDs.Value = itemEvent.ColUID;
            }
            finally
            {
                Memory.ReleaseComObject(new object[] { sortColDs, userDataSources, dataSources });
                // The base handler is called in the finally block, so it still runs if storing the
                // column UID throws.
                base.OnGridSortAfter(FormUID, ref itemEvent);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of the DORBEFEN_DataSelector type reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
        }

        /// <summary>
        /// Reads the selection in the order the rows were selected and maps each grid row to its
        /// DataTable row, so the result stays correct after sorting or grouping. Duplicate indices
        /// are removed, and an empty selection gives an empty list.
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            var rowNumbers = new List<int>();
            var grid = (Grid)form.Items.Item("grid").Specific;
            for (var i = 0; i < grid.Rows.SelectedRows.Count; i++)
                rowNumbers.Add(grid.GetDataTableRowIndex(
                    grid.Rows
                        .SelectedRows
                        .Item(i, BoOrderType.ot_SelectionOrder)));

            return rowNumbers.Distinct().ToList();
        }

        private string GetFindColumnName(Form form)
        {
            // Reads the column name from the FndColUID user data source, which is used for
            // find-box searches while no sort column is stored.
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }

        private string GetSortedColumnName(Form form)
        {
            // Reads the column name that OnGridSortAfter stores in the SortColUID user data
            // source.
            return form.DataSources.UserDataSources.Item("SortColUID").Value;
        }
    }
}
