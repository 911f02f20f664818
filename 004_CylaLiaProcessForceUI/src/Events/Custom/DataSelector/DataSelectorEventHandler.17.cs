/*
 * Handles the SAP Business One UI events of data selector forms (form type DORBEFEN_DataSelector),
 * where the user picks grid rows and the choice is handed back through shared holders. Typing in
 * the find box selects the first matching row, and a click on an ordinary cell is redirected to
 * the row header so that it selects the whole row. The select button, the Enter key and a
 * double-click each confirm the choice. Every confirming path maps visual grid rows to data table
 * indices, calls DataSelectorForm.SetValues and then reads DataSelectorForm.Values into either the
 * form's entry in DataSelectorHolder.Representations or DataSelectorHolder.Values, and then hides
 * and closes the form. COM objects fetched from the form are released in finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    /// <summary>
    /// The same form type string is compared in HandleEvent, which filters incoming events by it.
    /// </summary>
    [EnableEvent("DORBEFEN_DataSelector")]
    [ExtremeDev]
    internal class DataSelectorEventHandler : ApplicationItemEvent
    {
        public DataSelectorEventHandler() 
        {
            selectedRows = new List<int>();
        }

        /// <summary>
        /// Universal method used to call every mass selection and base selection screens and pass the value back to calling form.
        /// </summary>
        /// <param name="frm">Forms UIDs constants from DataSelectorConstants can be used to verify calling form if needed</param>
        /// <param name="rowNumbers">Passes selected rows</param>
        public static void PassEvent(Form frm, List<int> rowNumbers)
        {
            // Forms with their own entry in Representations, keyed by form UniqueID, get the
            // values stored there, and all others write the shared DataSelectorHolder.Values. In
            // both branches SetValues must run before Values is read, because the result is read
            // back from DataSelectorForm's static state.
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
        /// Finds first record matching the given text in the found column
        /// </summary>
        /// <param name="grid">Source grid for the search</param>
        /// <param name="textToFind">Text to find in the column</param>
        /// <param name="searchByColumn">Column to search by</param>
        /// <returns>First row matching the given text if found other vise -1</returns>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            // Searches in two passes over the grid's display order: first for a case-insensitive
            // exact match, then for a case-insensitive prefix match. It returns a visual row index
            // rather than a data table index, because the caller clicks the row header with it.
            // For displayed values "AB1", "A", "ABC" and the text "a", the first pass stops on "A"
            // with iteration 2 and returns 1. For "ab", the first pass fails, and the second stops
            // on "AB1" and returns 0. An empty search text matches row 0 in the second pass.
            GridRows rows = grid.Rows;
            DataTable table = grid.DataTable;
            try
            {
                bool found = false;
                int rowsCount = rows.Count;
                int iteration = 0;
                // Without this check the do-while would run once and ask for visual row 0 of an
                // empty grid.
                if (rowsCount == 0)
                {
                    return -1;
                }

                do
                {
                    // The display row is mapped to its data table row, so sorted or grouped grids
                    // are searched in the order the user sees them.
                    int rowNumber = grid.GetDataTableRowIndex(iteration++);
                    found = Convert.ToString(table.GetValue(searchByColumn, rowNumber)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                } while (!found && iteration < rowsCount);

                if (!found)
                {
                    iteration = 0;
                    do
                    {
                        int rowNumber = grid.GetDataTableRowIndex(iteration++);
                        found = Convert.ToString(table.GetValue(searchByColumn, rowNumber)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                    } while (!found && iteration < rowsCount);
                }

                // The loop increments iteration after reading a row, so the matching row is
                // iteration - 1. A match on the last row gives rowsCount - 1.
                return found ? iteration - 1 : -1;
            }
            finally
            {
                // Runs on the early return for an empty grid as well.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(table);
            }
        }

        /// <summary>
        /// Runs the search again on every key pressed in findTbx and selects the first hit by
        /// clicking its row header. Events for forms that are no longer open are ignored.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormExists(FormUID))
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "findTbx")
                {
                    Items items = form.Items;
                    Grid grid = (Grid)items.Item("grid").Specific;
                    GridColumns columns = grid.Columns;
                    GridColumn rowsHeaderColumn = columns.Item("RowsHeader");
                    EditText findEditBox = (EditText)items.Item("findTbx").Specific;

                    try
                    {
                        // The column to search is read from the form on each key press, so a
                        // change of column applies from the next key.
                        string searchingColumn = GetFindColumnName(form);
                        int index = GetFirstFindIndex(grid, findEditBox.Value, searchingColumn);
                        try
                        {
                            // A result of -1 leaves the current selection unchanged.
                            if (index >= 0)
                            {
                                // An exception from the click is swallowed here, so the handler
                                // neither fails nor reports anything, and the selection stays as
                                // it was.
                                rowsHeaderColumn.Click(index);
                            }
                        }
                        catch (Exception)
                        { 
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(rowsHeaderColumn);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(grid);
                        Memory.ReleaseComObject(findEditBox);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
        }

        /// <summary>
        /// The select button confirms the selection through PassEvent. The cancel button closes the
        /// form without writing any values to the holders.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormExists(FormUID))
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "selectBtn")
                {

                    try
                    {
                        List<int> selectedRows = GetSelectedRowNumbers(form);
                        // With nothing selected, the form stays open and only a translated error
                        // appears in the status bar.
                        if (selectedRows.Count > 0)
                        {
                            PassEvent(form, selectedRows);
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading rows or passing values is reported as a
                        // translated prefix plus the exception message, and the form stays open.
                        ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }

                if (itemEvent.ItemUID == "cancelBtn")
                {
                    form.Visible = false;
                    form.Close();
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to a user's own after-click on a data row: not an inner event, not the
            // header row (Row -1), and not the row header column. The RowsHeader exclusion also
            // keeps a redirected header click from being redirected again if that click raises its
            // own event.
            if (itemEvent.EventType == BoEventTypes.et_CLICK && !itemEvent.InnerEvent && !itemEvent.BeforeAction && itemEvent.ColUID != "RowsHeader" && itemEvent.Row >= 0)
            {
                if (itemEvent.ItemUID == "grid")
                {
                    Form form = itemEvent.CurrentForm;
                    Items items = form.Items;
                    Grid grid = (Grid)items.Item("grid").Specific;
                    GridColumns columns = grid.Columns;
                    GridColumn rowsHeaderColumn = columns.Item("RowsHeader");

                    try
                    {
                        // Clicking the row header at the same row makes a click on any cell select
                        // the whole row.
                        rowsHeaderColumn.Click(itemEvent.Row);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(rowsHeaderColumn);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(grid);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
        }

        private bool FormExists(string FormUid)
        {
            // Walks all open forms and compares UniqueID. It returns false when no form matches,
            // so the key-down and item-pressed handlers then do nothing.
            var Forms = ConnectionHolder.Application.Forms.GetEnumerator();
            while (Forms.MoveNext())
            {
                Form form = Forms.Current as Form;
                if (form != null && form.UniqueID == FormUid)
                {
                    return true;
                }
            }
            return false;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grid")
            {
                // Row-header clicks on rows that are not leaves, such as group rows of a
                // collapsible grid, are cancelled with SetBubbleEvent(false), so only data rows
                // can be selected.
                if (itemEvent.Row >= 0 && itemEvent.ColUID == "RowsHeader")
                {
                    // The form here is looked up by UID rather than taken from CurrentForm, and it
                    // is released together with the other COM objects.
                    Form form = ConnectionHolder.Application.Forms.Item(FormUID);
                    Items items = form.Items;
                    Grid grid = (Grid)items.Item(itemEvent.ItemUID).Specific;
                    GridRows rows = grid.Rows;
                    try
                    {
                        if (!rows.IsLeaf(itemEvent.Row))
                        {
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(rows);
                        Memory.ReleaseComObject(grid);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grid")
            {
                if (itemEvent.Row >= 0)
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        // A double-click returns only the double-clicked row, whatever else is
                        // selected; the visual row is mapped to its data table index before it is
                        // passed on.
                        Grid grid = (Grid)form.Items.Item("grid").Specific;
                        int dataRow = grid.GetDataTableRowIndex(itemEvent.Row);
                        Memory.ReleaseComObject(grid);
                        // The stored values go to the same place as in PassEvent, chosen by
                        // whether Representations holds an entry for this form's UID.
                        var items = new List<int>() { dataRow };
                        if (items.Count > 0)
                        {
                            if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                            {
                                DataSelectorForm.SetValues(items);
                                DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                            }
                            else
                            {
                                DataSelectorForm.SetValues(items);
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
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Empties the form's "dataTable" data table on every close, whether after confirming
            // or after cancelling.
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
            // select button, repeating PassEvent's logic inline. There is no FormExists check on
            // this path.
            if (itemEvent.CharPressed == 13)
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    List<int> selectedRows = GetSelectedRowNumbers(form);
                    if (selectedRows.Count > 0)
                    {
                        if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                        {
                            DataSelectorForm.SetValues(selectedRows);
                            DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                        }
                        else
                        {
                            DataSelectorForm.SetValues(selectedRows);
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_DataSelector reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
        }

        /// <summary>
        /// Reads the selected rows in the order the user selected them and maps each one to its
        /// data table index. Distinct then drops repeats and keeps the first occurrence. For
        /// example, with visual rows 3 then 1 selected, and these mapping to data rows 7 and 2, the
        /// result is [7, 2]. An empty selection gives an empty list, which the callers report as no
        /// row selected.
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            List<int> rowNumbers = new List<int>();
            Grid grid = (Grid)form.Items.Item("grid").Specific;

            for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
            {
                rowNumbers.Add(grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
            }

            return rowNumbers.Distinct().ToList();
        }
        /// <summary>
        /// The UID of the column to search is held in the form's user data source FndColUID.
        /// </summary>
        private string GetFindColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }
    }
}
