/*
 * Handles item events for DORBEFEN_DataSelector forms, where the user searches, picks and confirms
 * rows in a grid. Selection can be confirmed three ways: the select button, a double-click on a
 * grid row, or Enter. Each way maps grid rows to data table row indices and passes them to
 * DataSelectorForm.SetValues. The resulting Values go on the form's entry in
 * DataSelectorHolder.Representations, or on DataSelectorHolder.Values when the form has none, and
 * then the form is hidden and closed. Typing in the find box selects the first matching row of the
 * last sorted column (kept in SortColUID by OnGridSortAfter), or of FndColUID when nothing was
 * sorted.
 */
using System;
using System.Collections;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    [EnableEvent("DORBEFEN_DataSelector")]
    internal class DataSelectorEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public DataSelectorEventHandler() => this.selectedRows = new List<int>();

        /// <summary>
        /// SetValues must run before DataSelectorForm.Values is read, since the stored value is
        /// whatever that call left there. Forms registered under their UniqueID get a private
        /// result slot, and all other forms share the single DataSelectorHolder.Values.
        /// </summary>
        public static void PassEvent(SAPbouiCOM.Form frm, List<int> rowNumbers)
        {
            if (DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
            {
                global::CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                global::CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations[frm.UniqueID].Values = DataSelectorForm.Values;
            }
            else
            {
                global::CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                global::CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Values = DataSelectorForm.Values;
            }
            frm.Visible = false;
            frm.Close();
        }

        /// <summary>
        /// Returns a grid row index, not a data table index, because the caller clicks that row in
        /// the grid. It returns -1 for an empty grid or when no row matches.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            GridRows rows = grid.Rows;
            DataTable dataTable = grid.DataTable;
            try
            {
                bool flag = false;
                int rowsCount = rows.Count;
                int startingRowIndex = 0;
                if (rowsCount == 0)
                    return -1;
                // First pass looks for a whole-value match that ignores case. For example, "abc"
                // matches "ABC" but not "abcd".
                do
                {
                    int index = grid.GetDataTableRowIndex(startingRowIndex++);
                    // Each grid row is mapped to its data table row, so after a sort the search
                    // still walks the rows in the order shown.
                    flag = ((string)Convert.ToString(dataTable.GetValue(searchByColumn, index))).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                }
                while (!flag && startingRowIndex < rowsCount);
                if (!flag)
                {
                    // Second pass runs only when no exact match exists and takes the first value
                    // that starts with the text. For example, with values "2100" and "105", the
                    // text "10" finds "105".
                    startingRowIndex = 0;
                    while (!flag && startingRowIndex < rowsCount)
                    {
                        int index = grid.GetDataTableRowIndex(startingRowIndex++);
                        flag = ((string)Convert.ToString(dataTable.GetValue(searchByColumn, index))).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                    }
                }
                // startingRowIndex was post-incremented past the matching row. With a match at
                // grid row 1, it reads 0→1, then 1→2, so the method returns 2 - 1 = 1.
                if (flag)
                    return startingRowIndex - 1;
                return -1;
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
            }
        }

        /// <summary>
        /// Runs after every key press in findTbx, so the selection follows the text as it is typed.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!this.FormExists(FormUID))
                return;
            
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                if (!(itemEvent.ItemUID == "findTbx"))
                    return;
                Items items = currentForm.Items;
                Grid specific1 = (Grid)items.Item("grid").Specific;
                GridColumns gridColumns = specific1.Columns;
                GridColumn gridColumn1 = gridColumns.Item("RowsHeader");
                EditText specific2 = (EditText)items.Item("findTbx").Specific;
                try
                {
                    string sortedColumnName = this.GetSortedColumnName(currentForm);
                    string findColumnName = this.GetFindColumnName(currentForm);
                    // A column picked by sorting takes precedence over the form's configured find
                    // column.
                    int firstFindIndex = this.GetFirstFindIndex(specific1, specific2.Value, string.IsNullOrEmpty(sortedColumnName) ? findColumnName : sortedColumnName);
                    try
                    {
                        // Clicking the row header selects the whole row. Any exception from the
                        // click is ignored, so a search that cannot select a row leaves typing
                        // unaffected.
                        if (firstFindIndex >= 0)
                            gridColumn1.Click(firstFindIndex, false);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                finally
                {
                    // Releases the COM wrappers taken above, whether or not the search threw.
                    Memory.ReleaseComObject(gridColumn1);
                    Memory.ReleaseComObject(gridColumns);
                    Memory.ReleaseComObject(specific1);
                    Memory.ReleaseComObject(specific2);
                    Memory.ReleaseComObject(items);
                }
        }

        /// <summary>
        /// When the select button finds no selected rows, an error shows in the status bar and the
        /// form stays open. Failures inside PassEvent are also reported there instead of being
        /// thrown.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!this.FormExists(FormUID))
                return;
            
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        List<int> selectedRowNumbers = this.GetSelectedRowNumbers(currentForm);
                        if (selectedRowNumbers.Count > 0)
                            DataSelectorEventHandler.PassEvent(currentForm, selectedRowNumbers);
                        else
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", (object)Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), (object)ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                // Reached after the select branch too, but then ItemUID is "selectBtn" and the
                // method returns here. Cancel closes the form without storing any values.
                if (!(itemEvent.ItemUID == "cancelBtn"))
                    return;
                currentForm.Visible = false;
                currentForm.Close();
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a user click after the action, on a data row of the grid and outside the row
            // header, is redirected to the row header. A click on any cell therefore selects its
            // full row, and a click already on the header is not redirected again.
            if (itemEvent.EventType == BoEventTypes.et_CLICK && !itemEvent.InnerEvent && (!itemEvent.BeforeAction && itemEvent.ColUID != "RowsHeader") && (itemEvent.Row >= 0 && itemEvent.ItemUID == "grid"))
                ((Grid)itemEvent.CurrentForm.Items.Item("grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row, false);
        }

        /// <summary>
        /// Walks the application's open forms and compares UniqueIDs. This lets the key-down and
        /// item-press handlers return early when no open form has the given UID.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            foreach (object item in (IEnumerable)ConnectionHolder.Application.Forms)
            {
                SAPbouiCOM.Form form = item as SAPbouiCOM.Form;
                if (form != null && form.UniqueID == FormUid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A row-header click on a row that is not a leaf (a group row) is cancelled, so only rows
        /// backed by data can be selected.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!(itemEvent.ItemUID == "grid") || itemEvent.Row < 0 || itemEvent.ColUID != "RowsHeader")
                return;
            if (!((Grid)ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific).Rows.IsLeaf(itemEvent.Row))
                this.SetBubbleEvent(false);
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!(itemEvent.ItemUID == "grid") || itemEvent.Row < 0)
                return;
            try
            {
                // A double-click picks exactly the clicked row, so the list always has one entry
                // and the empty branch is not reached. The grid row is mapped to its data table
                // row so sorting or grouping does not change which values are returned.
                List<int> selectedRowNumbers = new List<int>()
                {((Grid)itemEvent.CurrentForm.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row)};
                if (selectedRowNumbers.Count > 0)
                {
                    // Same storage rule as PassEvent: a registered form gets its own Values, and
                    // any other form writes the shared holder value.
                    if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                    {
                        DataSelectorForm.SetValues(selectedRowNumbers);
                        global::CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                    }
                    else
                    {
                        DataSelectorForm.SetValues(selectedRowNumbers);
                        global::CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Values = DataSelectorForm.Values;
                    }
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.Close();
                }
                else
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", (object)Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), (object)ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Empties "dataTable" before every close of this form type, including the closes started
        /// by confirming or cancelling.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
        }

        /// <summary>
        /// Nothing is done after the form loads.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Nothing is done when the form is resized.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Only Enter (character code 13) acts. It confirms the current grid selection the same way
        /// the select button does, or reports an error in the status bar when nothing is selected.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CharPressed != 13)
                return;
            
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            try
            {
                List<int> selectedRowNumbers = this.GetSelectedRowNumbers(currentForm);
                if (selectedRowNumbers.Count > 0)
                {
                    if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                    {
                        DataSelectorForm.SetValues(selectedRowNumbers);
                        global::CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                    }
                    else
                    {
                        DataSelectorForm.SetValues(selectedRowNumbers);
                        global::CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Values = DataSelectorForm.Values;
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

        /// <summary>
        /// Stores the sorted column's UID in SortColUID so later searches use that column. The base
        /// handler is called in the finally block, so it runs even if the assignment throws.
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
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    base.OnGridSortAfter(FormUID, ref itemEvent);
                }
        }

        /// <summary>
        /// Restricts this handler to forms of type DORBEFEN_DataSelector.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_DataSelector";

        /// <summary>
        /// Reads the selected rows in the order the user selected them and maps each one to its
        /// data table row. Distinct drops repeated indices, so [4, 1, 4] becomes [4, 1].
        /// </summary>
        private List<int> GetSelectedRowNumbers(SAPbouiCOM.Form form)
        {
            List<int> intList = new List<int>();
            Grid specific = (Grid) form.Items.Item("grid").Specific;
            for (int index = 0; index < specific.Rows.SelectedRows.Count; ++index)
                intList.Add(specific.GetDataTableRowIndex(specific.Rows.SelectedRows.Item(index, BoOrderType.ot_SelectionOrder)));
            return ((IEnumerable<int>) intList).Distinct<int>().ToList<int>();
        }

        /// <summary>
        /// The column searched when nothing has been sorted.
        /// </summary>
        private string GetFindColumnName(SAPbouiCOM.Form form) => form.DataSources.UserDataSources.Item("FndColUID").Value;

        /// <summary>
        /// Set by OnGridSortAfter. While it is empty, OnKeyDownAfter falls back to the find column.
        /// </summary>
        private string GetSortedColumnName(SAPbouiCOM.Form form) => form.DataSources.UserDataSources.Item("SortColUID").Value;
    }
}
