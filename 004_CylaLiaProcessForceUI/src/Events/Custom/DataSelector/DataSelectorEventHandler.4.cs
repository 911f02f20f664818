/*
 * Handles the UI events of the DORBEFEN_DataSelector form, where the user picks rows from a grid.
 * Pressing selectBtn, hitting Enter or double-clicking a grid row turns the chosen grid rows into
 * data-table row indices and passes them to DataSelectorForm.SetValues. DataSelectorForm.Values is
 * then stored in the DataSelectorHolder entry registered under the form's UniqueID, or in
 * DataSelectorHolder.Values when there is none, and the form is hidden and closed. Typing in
 * findTbx selects the first row that matches the text. The SortColUID user data source, written
 * after each grid sort, is the state that sorting and finding share.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    /// <summary>
    /// The handlers find controls by fixed UIDs: grid, findTbx, selectBtn, cancelBtn, the
    /// RowsHeader column, the dataTable data table, and the SortColUID and FndColUID user data
    /// sources. The form definition must use these names.
    /// </summary>
    [EnableEvent("DORBEFEN_DataSelector")]
    [ExtremelyPerfTraced]
    internal class DataSelectorEventHandler : ApplicationItemEvent
    {
        public DataSelectorEventHandler()
        {
            selectedRows = new List<int>();
        }

        /// <summary>
        /// Stores the given data-table row indices as the selection result and closes the form. The
        /// result goes to the per-form entry when DataSelectorHolder.Representations holds the
        /// form's UniqueID, otherwise to the shared DataSelectorHolder.Values. The values are taken
        /// before Close is called, because closing runs OnFormCloseBefore, which clears the form's
        /// dataTable.
        /// </summary>
        public static void PassEvent(SAPbouiCOM.Form frm, List<int> rowNumbers)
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the grid row position, not the data-table index, of the first row whose
        /// searchByColumn value equals textToFind ignoring case. If no row equals it, returns the
        /// first row whose value starts with the text, or -1 when the grid is empty or nothing
        /// matches. Rows are walked in displayed order, and each is mapped through
        /// GetDataTableRowIndex, so the search follows the current sort.
        /// </summary>
        private int GetFirstFindIndex(SAPbouiCOM.Grid grid, string textToFind, string searchByColumn)
        {
            GridRows rows = grid.Rows;
            DataTable dataTable = grid.DataTable;
            try
            {
                bool found = false;
                int rowCount = rows.Count;
                int dataTableRowIndex = 0;
                if (rowCount == 0) 
                    return -1;
                // Exact-match pass. The counter is incremented before the test, so after a hit it
                // sits one past the matching row. Example: values Apple, apricot, Banana with text
                // "banana" hit at row 2, leave the counter at 3, and the method returns 2.
                do
                {
                    int index = grid.GetDataTableRowIndex(dataTableRowIndex++);
                    found = Convert.ToString(dataTable.GetValue(searchByColumn, index)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                }
                while (!found && dataTableRowIndex < rowCount);
                // Prefix pass, restarted from row 0 only when the exact pass failed. Example: text
                // "ap" has no exact hit, the prefix pass matches Apple at row 0, the counter is 1,
                // and the method returns 0. An empty text matches the first row with an empty
                // value exactly, and otherwise the first row by prefix.
                if (!found) 
                    dataTableRowIndex = 0;
                while (!found && dataTableRowIndex < rowCount)
                {
                    int index = grid.GetDataTableRowIndex(dataTableRowIndex++);
                    found = Convert.ToString(dataTable.GetValue(searchByColumn, index)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                }
                if (found) 
                    return dataTableRowIndex - 1;
                return -1;
            }
            finally
            {
                // Only the COM objects obtained here are released; the grid itself stays with the
                // caller.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
            }
        }

        /// <summary>
        /// After each key press in findTbx, moves the selection to the first matching row. The
        /// search uses the last sorted column when SortColUID has a value, and the FndColUID column
        /// otherwise.
        /// </summary>
        public override void OnKeyDownAfter(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (!FormExists(FormUID))
                    return;
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "findTbx")
                {
                    Items items = currentForm.Items;
                    Grid specificGrid = (Grid)items.Item("grid").Specific;
                    GridColumns columns = specificGrid.Columns;
                    GridColumn gridColumn = columns.Item("RowsHeader");
                    EditText editText = (EditText)items.Item("findTbx").Specific;
                    try
                    {
                        string sortedColumnName = GetSortedColumnName(currentForm);
                        string findColumnName = GetFindColumnName(currentForm);
                        int rowIndex = GetFirstFindIndex(specificGrid, editText.Value, string.IsNullOrEmpty(sortedColumnName) ? findColumnName : sortedColumnName);
                        try
                        {
                            // Clicking the RowsHeader cell at that grid row selects the row. Any
                            // exception from the click is swallowed, so typing goes on even when
                            // selection fails.
                            if (rowIndex >= 0)
                                gridColumn.Click(rowIndex);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    finally
                    {
                        // Releases every COM wrapper obtained above, even when the search throws.
                        Memory.ReleaseComObject(gridColumn);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(specificGrid);
                        Memory.ReleaseComObject(editText);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// For selectBtn, passes the selected rows on and closes the form. With no selection, it
        /// shows a status bar error and the form stays open. Errors while reading or storing the
        /// selection go to the status bar instead of being rethrown.
        /// </summary>
        public override void OnItemPressedBefore(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (!FormExists(FormUID))
                    return;
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        List<int> rowNumbers = this.GetSelectedRowNumbers(currentForm);
                        if (rowNumbers.Count > 0)
                            PassEvent(currentForm, rowNumbers);
                        else
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", (object)Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), (object)ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                // cancelBtn closes the form without storing any values; every other item returns
                // here.
                if (!(itemEvent.ItemUID == "cancelBtn"))
                    return;
                currentForm.Visible = false;
                currentForm.Close();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only a real after-click gets through: not an inner or before event, on a grid cell
        /// outside RowsHeader, with a row of 0 or more. It then clicks the RowsHeader cell of the
        /// same row, so clicking any cell selects the whole row.
        /// </summary>
        public override void OnClickAfter(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.EventType != BoEventTypes.et_CLICK || itemEvent.InnerEvent || itemEvent.BeforeAction || !(itemEvent.ColUID != "RowsHeader") || itemEvent.Row < 0 || !(itemEvent.ItemUID == "grid"))
                    return;
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                ((GridColumn)((Grid)currentForm.Items.Item("grid").Specific).Columns.Item("RowsHeader")).Click(itemEvent.Row);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Scans the open application forms for a matching UniqueID. The key-down and item-pressed
        /// handlers use it to ignore events from forms that are no longer open.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            foreach (object item in ConnectionHolder.Application.Forms)
            {
                SAPbouiCOM.Form uiForm = item as SAPbouiCOM.Form;
                if (uiForm != null && uiForm.UniqueID == FormUid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A RowsHeader click on a row that is not a leaf, such as a group row of a collapsible
        /// grid, is cancelled through SetBubbleEvent(false). This keeps header selection to leaf
        /// rows.
        /// </summary>
        public override void OnClickBefore(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (!(itemEvent.ItemUID == "grid") || itemEvent.Row < 0 || !(itemEvent.ColUID == "RowsHeader"))
                    return;
                if (!((Grid)ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific).Rows.IsLeaf(itemEvent.Row))
                    this.SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Double-clicking a grid row selects just that row. The handler maps the grid row to its
        /// data-table index, stores it the same way PassEvent does, and closes the form. Errors are
        /// shown on the status bar.
        /// </summary>
        public override void OnDoubleClickBefore(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (!(itemEvent.ItemUID == "grid") || itemEvent.Row < 0)
                    return;
                try
                {
                    SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                    List<int> list = new List<int>()
          {
            ((Grid)currentForm.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row)
          };
                    if (list.Count > 0)
                    {
                        if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                        {
                            DataSelectorForm.SetValues(list);
                            DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                        }
                        else
                        {
                            DataSelectorForm.SetValues(list);
                            DataSelectorHolder.Values = DataSelectorForm.Values;
                        }
                        currentForm.Visible = false;
                        currentForm.Close();
                    }
                    else
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", (object)Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), (object)ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears the form's dataTable before it closes. Each selection path has already read its
        /// result values before calling Close.
        /// </summary>
        public override void OnFormCloseBefore(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Enter (character code 13) anywhere on the form works like selectBtn: it takes the same
        /// selected rows, stores them the same way, and shows the same message when nothing is
        /// selected.
        /// </summary>
        public override void OnFormKeyDownAfter(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CharPressed != 13)
                    return;
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                try
                {
                    List<int> rowNumbers = this.GetSelectedRowNumbers(currentForm);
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
                        currentForm.Visible = false;
                        currentForm.Close();
                    }
                    else
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", (object)Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), (object)ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the sorted column's UID in SortColUID, so later findTbx searches use that column.
        /// The finally block releases the COM wrappers and calls the base handler even if the
        /// assignment throws.
        /// </summary>
        public override void OnGridSortAfter(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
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
                    base.OnGridSortAfter(FormUID, ref itemEvent);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type DORBEFEN_DataSelector go to this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the data-table indices of the selected grid rows, in the order they were
        /// selected, with repeated indices removed by Distinct. Example: selecting grid rows 4 then
        /// 1, which map to data rows 7 and 2, gives [7, 2]. Returns an empty list when nothing is
        /// selected, which callers treat as no selection.
        /// </summary>
        private List<int> GetSelectedRowNumbers(SAPbouiCOM.Form form)
        {
            List<int> intList = new List<int>();
            SAPbouiCOM.Grid specificGrid = (Grid)form.Items.Item("grid").Specific;
            for (int index = 0; index < specificGrid.Rows.SelectedRows.Count; ++index)
                intList.Add(specificGrid.GetDataTableRowIndex(specificGrid.Rows.SelectedRows.Item(index, BoOrderType.ot_SelectionOrder)));
            return intList.Distinct().ToList();
        }

        /// <summary>
        /// FndColUID names the column searched when no sort column has been recorded; it is read
        /// again on each key press.
        /// </summary>
        private string GetFindColumnName(SAPbouiCOM.Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }

        /// <summary>
        /// When this value is empty, OnKeyDownAfter falls back to GetFindColumnName.
        /// </summary>
        private string GetSortedColumnName(SAPbouiCOM.Form form)
        {
            return form.DataSources.UserDataSources.Item("SortColUID").Value;
        }
    }
}
