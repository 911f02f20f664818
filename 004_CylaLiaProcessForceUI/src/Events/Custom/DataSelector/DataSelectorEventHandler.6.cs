/*
 * Runs the data selector form: it picks grid rows, stores the matching data table row indices in
 * the selector holder, and closes the form. Rows are chosen by double click, by the select button
 * or by Enter. Those three paths convert grid rows to data table indices, call
 * DataSelectorForm.SetValues, and then copy DataSelectorForm.Values into the per-form
 * representation or the shared holder. Typing in the find box jumps to the first matching row,
 * searching the column the grid was last sorted by, or the configured find column if no sort is
 * stored. Cell clicks are turned into row header clicks so whole rows get selected.
 */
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
    /// <summary>
    /// Handles item events for the DORBEFEN_DataSelector form type. HandleEvent repeats that filter
    /// on FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_DataSelector")]
    internal class DataSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts each handler instance with an empty row list.
        /// </summary>
        public DataSelectorEventHandler() : base()
        {
            selectedRows = new List<int>();
        }

        /// <summary>
        /// Stores the chosen data table row indices and closes the form. The double click and Enter
        /// handlers do the same steps inline.
        /// </summary>
        public static void PassEvent(Form frm, List<int> rowNumbers)
        {
            // A form registered in Representations under its UniqueID gets its own result slot.
            // Any other form writes to the single shared DataSelectorHolder.Values.
            if (DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
            {
                // SetValues must run before Values is read on the next line, because Values is
                // read back from DataSelectorForm.
                DataSelectorForm.SetValues(rowNumbers);
                DataSelectorHolder.Representations[frm.UniqueID].Values = DataSelectorForm.Values;
            }
            else
            {
                DataSelectorForm.SetValues(rowNumbers);
                DataSelectorHolder.Values = DataSelectorForm.Values;
            }

            // The form is hidden before Close, so the user does not see it while it closes.
            frm.Visible = false;
            frm.Close();
        }

        /// <summary>
        /// Returns the visual grid row index of the first row whose column value equals textToFind,
        /// ignoring case. If no row equals it, returns the first row whose value starts with
        /// textToFind. Returns -1 if neither pass finds a row. For example, with values "Apple",
        /// "ab", "abc" and text "ab", the first pass matches grid row 1. With text "a", nothing is
        /// equal, so the second pass returns 0. An empty text makes the prefix pass match row 0.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            GridRows gridRows = grid.Rows;
            DataTable dataTable = grid.DataTable;
            try
            {
                bool searchResult = false;
                int rowCount = gridRows.Count;
                int currentIndex = 0;
                // This return sits inside try, so the finally block still releases both COM
                // objects.
                if (rowCount == 0)
                    return -1;
                do
                {
                    // currentIndex walks grid rows in display order. GetDataTableRowIndex maps
                    // each one to its data table row, so sorting and grouping are respected.
                    int rowIndex = grid.GetDataTableRowIndex(currentIndex++);
                    searchResult = Convert.ToString(dataTable.GetValue(searchByColumn, rowIndex)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                } while (!searchResult && currentIndex < rowCount);
                if (!searchResult)
                {
                    // The prefix pass restarts from the top, so any exact match is preferred over
                    // an earlier prefix match.
                    currentIndex = 0;
                    do
                    {
                        int rowIndex = grid.GetDataTableRowIndex(currentIndex++);
                        searchResult = Convert.ToString(dataTable.GetValue(searchByColumn, rowIndex)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                    } while (!searchResult && currentIndex < rowCount);
                }
                if (searchResult)
                    return currentIndex - 1; // because the last loop incremented it
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
            }
            return -1;
        }

        /// <summary>
        /// Runs on every key in the find box, so the selection follows the text as it is typed.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "findTbx": // form's edit text with search input
                    if (FormExists(FormUID))
                    {
                        Form form = itemEvent.CurrentForm;
                        Items ItemsHolder = form.Items;
                        Grid gridHolder = (Grid)ItemsHolder.Item("grid").Specific;
                        GridColumns columns = gridHolder.Columns;
                        GridColumn RowsHeaderCol = columns.Item("RowsHeader");
                        EditText findTbx = (EditText)ItemsHolder.Item("findTbx").Specific;
                        try
                        {
                            string sortColumn = GetSortedColumnName(form);
                            string findColumn = GetFindColumnName(form);
                            // The sort column, stored by OnGridSortAfter, takes priority over
                            // FndColUID, because an empty sort column falls back to the find
                            // column.
                            int firstIndex = GetFirstFindIndex(gridHolder, findTbx.Value, string.IsNullOrEmpty(sortColumn) ? findColumn : sortColumn);
                            try
                            {
                                if (firstIndex >= 0)
                                {
                                    // Clicking the row header selects the found row; the grid row
                                    // index from GetFirstFindIndex is used directly. Any exception
                                    // from the click is swallowed, so typing never shows an error.
                                    RowsHeaderCol.Click(firstIndex);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        finally
                        {
                            // Releases every COM object taken above, even when the search or click
                            // throws.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RowsHeaderCol);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridHolder);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(findTbx);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ItemsHolder);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Runs before the press is processed.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "selectBtn": // form's button for row selection
                    if (FormExists(FormUID))
                    {
                        Form form = itemEvent.CurrentForm;
                        try
                        {
                            List<int> rowNumbers = GetSelectedRowNumbers(form);
                            // With no selected rows, the form stays open and a short error appears
                            // in the status bar.
                            if (rowNumbers.Count > 0)
                                PassEvent(form, rowNumbers);
                            else
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"),
                                    BoMessageTime.bmt_Short,
                                    BoStatusBarMessageType.smt_Error
                                    );
                        }
                        catch (Exception ex)
                        {
                            // Any failure while reading rows or storing values is shown in the
                            // status bar with its message, and the form stays open.
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                    $"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}",
                                    BoMessageTime.bmt_Short,
                                    BoStatusBarMessageType.smt_Error
                                    );
                        }
                    }
                    break;

                // Cancel closes the form without calling SetValues or touching the holder.
                case "cancelBtn": // form's button for cancel - close the selector
                    if (FormExists(FormUID))
                    {
                        Form form = itemEvent.CurrentForm;
                        form.Visible = false;
                        form.Close();
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Redirects a user click on a grid cell to the row header of the same row, so the whole
        /// row gets selected.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Excluding RowsHeader keeps the programmatic header click below from being redirected
            // again. Row >= 0 excludes column title clicks.
            if (itemEvent.EventType == BoEventTypes.et_CLICK &&
                !itemEvent.InnerEvent &&
                !itemEvent.BeforeAction &&
                itemEvent.ColUID != "RowsHeader" &&
                itemEvent.Row >= 0 &&
                itemEvent.ItemUID == "grid")
            {
                Form form = itemEvent.CurrentForm;
                ((Grid)form.Items.Item("grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row);
            }
        }

        /// <summary>
        /// Walks every open application form and compares UniqueID. Returns false if none matches.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            System.Collections.IEnumerator enumerator = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Form frm = enumerator.Current as Form;
                if (frm != null && frm.UniqueID == FormUid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs before the click is processed, so it can still cancel it.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "grid":
                    if (itemEvent.Row >= 0)
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "RowsHeader":
                                if (CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific is Grid gridHolder)
                                {
                                    // A header click on a row the grid reports as not a leaf is
                                    // cancelled with SetBubbleEvent(false). This keeps such rows
                                    // from being selected.
                                    if (!gridHolder.Rows.IsLeaf(itemEvent.Row))
                                    {
                                        SetBubbleEvent(false);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Selects exactly the one double-clicked row. It converts the grid row to its data table
        /// index, stores it and closes the form, like PassEvent.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "grid": // double click on the grid - data selection
                    if (itemEvent.Row >= 0)
                    {
                        try
                        {
                            Form form = itemEvent.CurrentForm;
                            // The grid row from the event is mapped to the data table row, so the
                            // stored value is correct after sorting.
                            List<int> rowNumbers = new List<int>() { ((Grid)form.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row) };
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

                                form.Visible = false;
                                form.Close();
                            }
                            else
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"),
                                    BoMessageTime.bmt_Short,
                                    BoStatusBarMessageType.smt_Error
                                    );
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                    $"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}",
                                    BoMessageTime.bmt_Short,
                                    BoStatusBarMessageType.smt_Error
                                    );
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // clear datasource before closing
            itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Enter uses the current grid selection, following the same path as the select button.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CharPressed == 13) // Enter pressed on form
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    List<int> rowNumbers = GetSelectedRowNumbers(form);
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

                        form.Visible = false;
                        form.Close();
                    }
                    else
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"),
                            BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error
                            );
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                            $"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}",
                            BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error
                            );
                }
            }
        }

        /// <summary>
        /// The stored column becomes the search column for the find box in OnKeyDownAfter.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // remember after which column the grid was sorted (in a UserDataSource on the form)
            DataSources dataSources = itemEvent.CurrentForm.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource ds = userDataSources.Item("SortColUID");
            try
            {
                ds.Value = itemEvent.ColUID;
            }
            finally
            {
                // The base handler is called in finally, so it runs even if writing SortColUID
                // fails.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds, userDataSources, dataSources);
                base.OnGridSortAfter(FormUID, ref itemEvent);
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_DataSelector" are passed to this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
        }

        /// <summary>
        /// Collects the selected grid rows in the order the user selected them and converts each to
        /// its data table row index. Repeated indices are dropped. No selection yields an empty
        /// list.
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            List<int> rowNumbers = new List<int>();
            Grid gridHolder = (Grid)form.Items.Item("grid").Specific;
            for (int i = 0; i < gridHolder.Rows.SelectedRows.Count; i++)
            {
                rowNumbers.Add(gridHolder.GetDataTableRowIndex(
                    gridHolder.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
            }
            return rowNumbers.Distinct().ToList();
        }

        /// <summary>
        /// FndColUID holds the column id the find box searches when no sort column is stored.
        /// </summary>
        private string GetFindColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }

        /// <summary>
        /// SortColUID is written by OnGridSortAfter. It is empty until the grid has been sorted.
        /// </summary>
        private string GetSortedColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("SortColUID").Value;
        }
    }
}
