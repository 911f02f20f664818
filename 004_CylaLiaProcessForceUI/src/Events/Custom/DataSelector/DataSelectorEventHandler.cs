/*
 * Handles events for a grid-based selection form. The user picks rows in the "grid" item by single
 * click, double-click, the Enter key or the select button. The chosen data-table row indices go to
 * DataSelectorForm.SetValues, and the resulting Values are stored either in the form's entry in
 * DataSelectorHolder.Representations or in DataSelectorHolder.Values, after which the form is
 * hidden and closed. Typing in "findTbx" selects the first matching row, searching the column that
 * OnGridSortAfter records in the "SortColUID" user data source, or the "FndColUID" column when
 * none is recorded. Cell clicks are forwarded to the row header so that whole rows are selected,
 * and header clicks on non-leaf rows are cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    /// <summary>
    /// HandleEvent accepts only events whose FormTypeEx equals this same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_DataSelector")]
    class DataSelectorEventHandler : ApplicationItemEvent
    {
        public DataSelectorEventHandler()
            : base()
        {
            selectedRows = new List<int>();
        }

        /// <summary>
        /// SetValues must run before Values is read, because Values is taken from DataSelectorForm
        /// right after the call. A form registered in Representations under its UniqueID gets its
        /// own copy of the values; any other form writes the shared DataSelectorHolder.Values. The
        /// form is hidden before it is closed.
        /// </summary>
        public static void PassEvent(Form frm, List<int> rowNumbers)
        {
            if (DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
            {
                Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                DataSelectorHolder.Representations[frm.UniqueID].Values = Forms.Custom.DataSelector.DataSelectorForm.Values;
            }
            else
            {
                Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                DataSelectorHolder.Values = Forms.Custom.DataSelector.DataSelectorForm.Values;
            }

            frm.Visible = false;
            frm.Close();
        }

        /// <summary>
        /// Returns a grid row position, not a data-table index, because OnKeyDownAfter passes it to
        /// the row header's Click. The search makes two passes using case-insensitive comparison:
        /// first for an exact match, then for a prefix match. For example, with visible rows "AB"
        /// then "A" and the text "a", the first pass stops at position 1 and returns 1, even though
        /// "AB" also starts with "a". An empty grid or no match gives -1, and the Rows and
        /// DataTable COM objects are released in either case.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            GridRows currentSelection = grid.Rows;
            DataTable table = grid.DataTable;
            try
            {
                bool rowFound = false;
                int rowsCount = currentSelection.Count;
                int index = 0, startingRowDataIndex;
                if (rowsCount == 0)
                {
                    return -1;
                }

                do
                {
                    // The post-increment leaves index one past the row just tested, which is why a
                    // match returns index - 1.
                    startingRowDataIndex = grid.GetDataTableRowIndex(index++);
                    // Convert.ToString turns a null cell into an empty string. With an empty
                    // search text, this pass stops at the first empty cell, and if there is none
                    // the prefix pass matches position 0, because every string starts with "".
                    rowFound = Convert.ToString(table.GetValue(searchByColumn, startingRowDataIndex)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                } while (!rowFound && index < rowsCount);

                if (rowFound)
                {
                    return index - 1;
                }

                // The prefix pass starts again from the top, so an exact match anywhere wins over
                // an earlier prefix match.
                index = 0;
                do
                {                    
                    int rowDataIndex = grid.GetDataTableRowIndex(index++);
                    rowFound = Convert.ToString(table.GetValue(searchByColumn, rowDataIndex)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                }
                while (!rowFound && index < rowsCount);

                return rowFound ? index - 1 : -1;
            }
            finally
            {
                Memory.ReleaseComObject(currentSelection);
                Memory.ReleaseComObject(table);
            }
        }

        /// <summary>
        /// Runs after every key in "findTbx", so the selection follows the text as it is typed.
        /// Clicking the row header at the found position selects that row, and a failure of that
        /// click is ignored. All COM objects obtained here are released in the finally block even
        /// when the search throws.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (FormExists(FormUID))
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "findTbx")
                {
                    Items items = form.Items;
                    Grid grid = items.Item("grid").Specific;
                    GridColumns gridColumns = grid.Columns;
                    GridColumn gridHeaderCol = gridColumns.Item("RowsHeader");
                    EditText findTbx = items.Item("findTbx").Specific;
                    try
                    {
                        string sortedBy = GetSortedColumnName(form);
                        string searchByColumn = GetFindColumnName(form);
                        // A sorted column, once recorded, takes priority over the configured find
                        // column.
                        int rowIndex = GetFirstFindIndex(grid, findTbx.Value, (String.IsNullOrEmpty(sortedBy)) ? searchByColumn : sortedBy);
                        try
                        {
                            if (rowIndex >= 0)
                            {
                                gridHeaderCol.Click(rowIndex, false, 0);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(gridHeaderCol);
                        Memory.ReleaseComObject(gridColumns);
                        Memory.ReleaseComObject(grid);
                        Memory.ReleaseComObject(findTbx);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
        }

        /// <summary>
        /// The select button stores the selection and closes the form only when at least one row is
        /// selected; the cancel button closes the form without storing anything.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormExists(FormUID))
            {
                var form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        List<int> rowNumbers = GetSelectedRowNumbers(form);
                        if (rowNumbers.Count > 0)
                        {
                            PassEvent(form, rowNumbers);
                        }
                        else
                        {
                            // With nothing selected, the form stays open and only an error message
                            // is shown.
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }

                if (itemEvent.ItemUID == "cancelBtn")
                {
                    form.Visible = false;
                    form.Close();
                }
            }
        }

        /// <summary>
        /// Reacts only to a completed, non-inner click. A click on any data cell is replayed on the
        /// "RowsHeader" column of the same row so the whole row becomes selected; negative rows are
        /// skipped.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.EventType == BoEventTypes.et_CLICK && !itemEvent.InnerEvent && !itemEvent.BeforeAction)
            {
                if (itemEvent.ColUID != "RowsHeader")
                {
                    if (itemEvent.Row >= 0 && itemEvent.ItemUID == "grid")
                    {
                        Form form = itemEvent.CurrentForm;
                        Grid grid = form.Items.Item("grid").Specific;
                        ((GridColumn)grid.Columns.Item("RowsHeader")).Click(itemEvent.Row, false, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Scans all open application forms and compares UniqueID values, so the cost grows with
        /// the number of open forms.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            foreach (object item in ConnectionHolder.Application.Forms)
            {
                Form form = item as Form;
                if (form != null && form.UniqueID == FormUid)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For clicks on the row header, rows that are not leaves, such as group rows, have the
        /// click cancelled through SetBubbleEvent(false), so only leaf rows can be selected.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
            {
                if (itemEvent.ColUID == "RowsHeader")
                {
                    Grid grid = ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific;
                    if (!grid.Rows.IsLeaf(itemEvent.Row))
                    {
                        base.SetBubbleEvent(false);
                    }
                }
            }
        }

        /// <summary>
        /// A double-click selects exactly the clicked row, converted from its grid position to its
        /// data-table index. It then stores the values and closes the form the same way PassEvent
        /// does, keyed by FormUID.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
            {
                try
                {
                    Form form = itemEvent.CurrentForm;

                    Grid grid = form.Items.Item("grid").Specific;
                    List<int> rowNumbers = new List<int> { grid.GetDataTableRowIndex(itemEvent.Row) };

                    if (rowNumbers.Count > 0)
                    {
                        if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                        {
                            Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                            DataSelectorHolder.Representations[FormUID].Values = Forms.Custom.DataSelector.DataSelectorForm.Values;
                        }
                        else
                        {
                            Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                            DataSelectorHolder.Values = Forms.Custom.DataSelector.DataSelectorForm.Values;
                        }

                        form.Visible = false;
                        form.Close();
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Empties the "dataTable" data table before every close, including the closes
            // triggered by selection and by cancel.
            itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Character code 13 is Enter, which confirms the current selection exactly as the select
        /// button does.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CharPressed == 13)
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    List<int> rowNumbers = GetSelectedRowNumbers(form);
                    if (rowNumbers.Count > 0)
                    {
                        if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                        {
                            Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                            DataSelectorHolder.Representations[FormUID].Values = Forms.Custom.DataSelector.DataSelectorForm.Values;
                        }
                        else
                        {
                            Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                            DataSelectorHolder.Values = Forms.Custom.DataSelector.DataSelectorForm.Values;
                        }

                        form.Visible = false;
                        form.Close();
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        /// <summary>
        /// Stores the UID of the column just sorted, so later searches in OnKeyDownAfter look in
        /// that column. The base handler is called in the finally block, so it runs even if the
        /// assignment throws.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var formDataSource = itemEvent.CurrentForm.DataSources;
            var userDataSources = formDataSource.UserDataSources;
            var sortedColUsrDataSource = userDataSources.Item("SortColUID");
            try
            {
                sortedColUsrDataSource.Value = itemEvent.ColUID;
            }
            finally
            {
                Memory.ReleaseComObject(new object[] { sortedColUsrDataSource, userDataSources, formDataSource });
                base.OnGridSortAfter(FormUID, ref itemEvent);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
        }

        /// <summary>
        /// Reads the selection in the order the rows were selected and maps each grid position to
        /// its data-table index. Distinct drops repeated indices and keeps the first occurrence, so
        /// selections mapping to 4, 2, 4 yield [4, 2].
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            List<int> rowNumbers = new List<int>();
            Grid grid = form.Items.Item("grid").Specific;
            for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
            {
                rowNumbers.Add(grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
            }

            return rowNumbers.Distinct().ToList();
        }

        /// <summary>
        /// Column searched by the find box when "SortColUID" is empty.
        /// </summary>
        private string GetFindColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }

        /// <summary>
        /// An empty value here makes OnKeyDownAfter fall back to GetFindColumnName.
        /// </summary>
        private string GetSortedColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("SortColUID").Value;
        }
    }
}
