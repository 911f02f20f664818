/*
 * Lets the user pick rows from the grid of the data selector form (form type
 * "DORBEFEN_DataSelector") and hands them back as the selector's result. A selection is confirmed
 * by the Select button, the Enter key or a double click. Each path turns grid rows into data table
 * row indexes, calls DataSelectorForm.SetValues, and stores DataSelectorForm.Values either on this
 * form's entry in DataSelectorHolder.Representations (keyed by UniqueID) or on
 * DataSelectorHolder.Values, then hides and closes the form. Typing in the find box selects the
 * first matching row in the last sorted column, or in the default find column if none is recorded.
 * Clicks on cells are redirected to row header clicks, and header clicks on group rows are
 * cancelled.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    /// <summary>
    /// The form type given here is the same FormTypeEx that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_DataSelector")]
    internal class DataSelectorEventHandler : ApplicationItemEvent
    {
        private List<int> selectedRows;

        public DataSelectorEventHandler()
        {
            selectedRows = new List<int>();
        }

        /// <summary>
        /// Stores the given data table row indexes as the selector's result and closes the form. If
        /// the form's UniqueID has an entry in DataSelectorHolder.Representations, the values go to
        /// that entry; otherwise they go to the shared DataSelectorHolder.Values. In both branches
        /// SetValues must run before DataSelectorForm.Values is read. rowNumbers must be data table
        /// indexes, not grid positions.
        /// </summary>
        public static void PassEvent(Form frm, List<int> rowNumbers)
        {
            try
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
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the grid row position, not the data table index, of the first row whose
        /// searchByColumn value matches textToFind, or -1 if none matches. The first pass looks for
        /// a case-insensitive exact match and the second for a prefix match, so an exact match wins
        /// even when a prefix match comes earlier. Example: with rows "AB10", "AB1", the text "ab1"
        /// returns 1, and the text "ab" returns 0 from the second pass. An empty grid returns -1 at
        /// once.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            GridRows gridRows = grid.Rows;
            DataTable dataTable = grid.DataTable;

            try
            {
                bool startsWith = false;
                int count = gridRows.Count;
                int rowNumber = 0;

                if (count == 0)
                {
                    return -1;
                }

                do
                {
                    // Grid position and data table row differ once the grid is sorted or grouped,
                    // so each position is mapped before its value is read.
                    int dataRow = grid.GetDataTableRowIndex(rowNumber++);
                    startsWith = Convert.ToString(dataTable.GetValue(searchByColumn, dataRow)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                } while (startsWith == false && rowNumber < count);

                if (startsWith == true)
                {
                    // rowNumber was incremented after the read, so the matching position is one
                    // less.
                    return rowNumber - 1;
                }

                // Restarts from the top of the grid for the prefix pass.
                rowNumber = 0;

                do
                {
                    int dataRow = grid.GetDataTableRowIndex(rowNumber++);
                    startsWith = Convert.ToString(dataTable.GetValue(searchByColumn, dataRow)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                } while (startsWith == false && rowNumber < count);

                if (startsWith == true)
                {
                    return rowNumber - 1;
                }

                return -1;
            }
            finally
            {
                // Runs on every exit, including the early -1 for an empty grid.
                Memory.ReleaseComObject(gridRows);
                Memory.ReleaseComObject(dataTable);
            }
        }
        
        /// <summary>
        /// After each key in "findTbx", searches the grid for the box's current text and selects
        /// the first match. The searched column is the one recorded in "SortColUID" when that is
        /// non-empty, otherwise the one in "FndColUID". The match is selected by clicking its row
        /// header at the found grid position. Errors from that click are ignored, so the key event
        /// completes normally.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Skips events whose form is no longer among the application's open forms.
                if (FormExists(FormUID) == false) return;
                Form frm = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "findTbx")
                {
                    Items items = frm.Items;
                    Grid grid = (Grid)items.Item("grid").Specific;
                    GridColumns columns = grid.Columns;
                    GridColumn rowHeadersColumn = columns.Item("RowsHeader");
                    EditText editText = (EditText)items.Item("findTbx").Specific;

                    try
                    {
                        var sortedColumnName = this.GetSortedColumnName(frm);
                        var findColumnName = this.GetFindColumnName(frm);
                        // An empty sort column name falls back to the default find column.
                        int rowNumber = this.GetFirstFindIndex(grid, editText.Value, String.IsNullOrEmpty(sortedColumnName) ? findColumnName : sortedColumnName);

                        try
                        {
                            if (rowNumber >= 0)
                            {
                                rowHeadersColumn.Click(rowNumber, false);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    finally
                    {
                        // Releases every COM object fetched above, whether or not the search or
                        // the click succeeded.
                        Memory.ReleaseComObject(rowHeadersColumn);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(grid);
                        Memory.ReleaseComObject(editText);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// "selectBtn" gathers the selected rows and hands them to PassEvent. If no row is
        /// selected, a translated error appears on the status bar and the form stays open. Errors
        /// during selection are shown on the status bar, as the translated prefix plus the
        /// exception message, instead of being thrown. "cancelBtn" closes the form without setting
        /// any values.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (FormExists(FormUID) == false) return;
                Form frm = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        List<int> rowNumbers = GetSelectedRowNumbers(frm);
                        if (rowNumbers.Count > 0)
                        {
                            PassEvent(frm, rowNumbers);
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            String.Format("{0}: {1}",
                                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"),
                                e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                else if (itemEvent.ItemUID == "cancelBtn")
                {
                    frm.Visible = false;
                    frm.Close();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Turns a click on an ordinary cell of "grid" into a click on that row's header, so
        /// clicking anywhere selects the whole row. Header clicks are excluded, which keeps the
        /// generated header click from entering this branch again. Inner events, before-action
        /// events and negative rows are also skipped.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent) {
            try
            {
                if (itemEvent.EventType == BoEventTypes.et_CLICK) {
                    if (!itemEvent.InnerEvent && !itemEvent.BeforeAction && itemEvent.ColUID != "RowsHeader" &&
                        itemEvent.Row >= 0 && itemEvent.ItemUID == "grid") {
                        var frm = itemEvent.CurrentForm;
                        ((Grid) frm.Items.Item("grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row, false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Walks the application's open forms and returns true as soon as one has this UniqueID.
        /// Enumerated items that are not Form are skipped, and false is returned when nothing
        /// matches.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            System.Collections.IEnumerator formEnum = ConnectionHolder.Application.Forms.GetEnumerator();
            while (formEnum.MoveNext()) {
                if (formEnum.Current is Form && ((Form) formEnum.Current).UniqueID == FormUid)
                {
                    return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// Cancels a row header click on a grid row that is not a leaf by setting BubbleEvent to
        /// false. Such group rows therefore cannot be selected, and only data rows reach the
        /// selection.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
                {
                    if (itemEvent.ColUID == "RowsHeader")
                    {
                        Grid grid = (Grid) ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID)
                            .Specific;
                        if (!grid.Rows.IsLeaf(itemEvent.Row))
                        {
                            SetBubbleEvent(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Double-clicking a grid row confirms just that row. Its data table index is stored the
        /// same way PassEvent stores values, and the form closes. Errors are shown on the status
        /// bar instead of being thrown.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
                {
                    try
                    {
                        Form frm = itemEvent.CurrentForm;
                        // A group row of a grouped grid has no data table row (-1) and gives no values.
                        int dataRow = ((Grid) frm.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row);
                        List<int> rowNumbers = dataRow >= 0 ? new List<int> {dataRow} : new List<int>();
                        // An empty list means the clicked row had no data table row, so the no-row
                        // message is shown and the form stays open.
                        if (rowNumbers.Count > 0)
                        {
                            // A form with its own entry in Representations gets its own values;
                            // any other form writes to the shared holder.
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
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            String.Format("{0}: {1}",
                                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"),
                                e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Empties the form's "dataTable" before the form closes. Any failure here is thrown on to
        /// the caller.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Enter (character code 13) anywhere on the form confirms the selection, as "selectBtn"
        /// does. The distinct selected data table rows are stored and the form closes; with none
        /// selected, the no-row message appears instead. Unlike the other handlers, there is no
        /// FormExists check here.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CharPressed == 13)
                {
                    Form frm = itemEvent.CurrentForm;
                    try
                    {
                        List<int> rowNumbers = GetSelectedRowNumbers(frm);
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
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            String.Format("{0}: {1}",
                                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"),
                                e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Records the UID of the column the user sorted by in the "SortColUID" user data source.
        /// Later find-box searches then use that column. The base handler runs in the finally block
        /// after the releases, so it runs even if setting the value fails.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                DataSource dataSources = itemEvent.CurrentForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource colUIDDS = userDataSources.Item("SortColUID");

                try
                {
                    colUIDDS.Value = itemEvent.ColUID;
                }
                finally
                {
                    Memory.ReleaseComObject(colUIDDS);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    base.OnGridSortAfter(FormUID, ref itemEvent);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_DataSelector are handled; events from every other form
                // are ignored.
                return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the selected grid rows in selection order, maps each grid position to its data
        /// table index, and drops duplicate indexes. Example: on a three-row grid sorted
        /// descending, selecting grid rows 2 and then 0 gives data indexes 0 and 2.
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            List<int> objects = new List<int>();
            Grid objGrid = (Grid) form.Items.Item("grid").Specific;
            for (int i = 0; i < objGrid.Rows.SelectedRows.Count; i++)
            {
                objects.Add(
                    objGrid.GetDataTableRowIndex(objGrid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
            }

            return objects.Distinct().ToList();
        }

        /// <summary>
        /// Reads the default search column from "FndColUID", used only when no sort column is
        /// recorded.
        /// </summary>
        private string GetFindColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }
        /// <summary>
        /// Holds the column last written by OnGridSortAfter.
        /// </summary>
        private string GetSortedColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("SortColUID").Value;
        }
    }
}
