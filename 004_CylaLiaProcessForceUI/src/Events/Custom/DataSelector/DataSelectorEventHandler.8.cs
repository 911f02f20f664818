/*
 * Handles item events for forms of type "DORBEFEN_DataSelector", where the user picks rows from a
 * grid. Picked grid rows are turned into DataTable row indices and given to
 * DataSelectorForm.SetValues. The resulting Values are stored either on the entry for the form's
 * UniqueID in DataSelectorHolder.Representations or, when there is no such entry, in
 * DataSelectorHolder.Values, and then the form is hidden and closed. A pick can come from the
 * select button, the Enter key or a double click, while the cancel button closes the form without
 * storing anything. Typing in the find box jumps to the first matching row, and clicking a cell
 * selects its whole row.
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
    class DataSelectorEventHandler : ApplicationItemEvent
    {

        public DataSelectorEventHandler()
        {
            selectedRows = new List<int>();
        }
        /// <summary>
        /// Stores the picked rows as the selector result and closes the form. rowNumbers must
        /// already be DataTable row indices, not grid display positions. OnDoubleClickBefore and
        /// OnFormKeyDownAfter repeat these same steps inline, so a change here has to be matched in
        /// both of them.
        /// </summary>
        public static void PassEvent(SAPbouiCOM.Form frm, List<int> rowNumbers)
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
        /// Searches in two passes over the grid in display order. The first pass looks for a
        /// whole-value match, and the second, run only if the first finds nothing, looks for a
        /// value that starts with the text. Both passes ignore case under the invariant culture.
        /// The result is a grid display position, or -1. Example with grid values "ab", "a", "abc"
        /// and text "a": the first pass matches row 1 exactly, so the method returns 1 even though
        /// row 0 starts with "a".
        /// </summary>
        private int GetFirstFindIndex(SAPbouiCOM.Grid grid, string textToFind, string searchByColumn)
        {

            GridRows rows = grid.Rows;
            DataTable dataTable = grid.DataTable;
            bool condition;
            try
            {
                condition = false;
                int numberOfRows = rows.Count;
                int i = 0;
                if (numberOfRows == 0)
                {
                    return -1;
                }

                do
                {
                    // Each display position is mapped to its DataTable row, so the search follows
                    // the grid's current sort order. The post-increment leaves i one past the row
                    // that was just tested.
                    int dataTableRowIndex = grid.GetDataTableRowIndex(i++);
                    condition = Convert.ToString(dataTable.GetValue(searchByColumn, dataTableRowIndex)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                } while (!condition && i < numberOfRows);

                if (!condition)
                {
                    // Restarts at the top for the prefix pass.
                    i = 0;
                    while (i < numberOfRows)
                    {
                        int dataTableRowIndex = grid.GetDataTableRowIndex(i++);
                        condition = Convert.ToString(dataTable.GetValue(searchByColumn, dataTableRowIndex)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);

                        if (condition)
                            break;
                    }
                }

                // Because of the post-increment, a match on the first row leaves i at 1, and i - 1
                // gives back 0.
                if (condition)
                {
                    //nust be i-1
                    return i - 1;
                }

                else
                    return -1;
            }
            finally {
                // Runs on every exit path, including the early -1 return for an empty grid.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
            }
        }

        /// <summary>
        /// Runs after each key press in findTbx and searches for the box's current text. A matching
        /// row is selected by clicking the RowsHeader column at that row. An exception from that
        /// click is swallowed, so typing carries on and no error is shown.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Returns without doing anything when no open application form has this UID.
            if (!FormExists(FormUID)) return;

            var frm = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "findTbx")
            {
                var items = frm.Items;
                var unboundGrid = items.Item("grid").Specific as Grid;
                var columns = unboundGrid.Columns;
                var column = columns.Item("RowsHeader");
                var findTbx = items.Item("findTbx").Specific as EditText;
                try
                {
                    var sortedColumnName = GetSortedColumnName(frm);
                    var findColumnName = GetFindColumnName(frm);
                    // The sorted column is preferred, and the FndColUID column is used only when
                    // nothing has been sorted. With an empty box, the first row whose value is
                    // empty matches; if there is none, every value starts with "", so row 0 is
                    // chosen.
                    var selectedRowNumber = GetFirstFindIndex(unboundGrid, findTbx.Value, string.IsNullOrEmpty(sortedColumnName) ? findColumnName : sortedColumnName);
                    try
                    {
                        if (selectedRowNumber >= 0)
                        {
                            column.Click(selectedRowNumber);
                        }
                    }
                    catch (Exception)
                    {
                        //because of the lack of find support from sap I have to handle an exception here :/
                        //datatables does not have Find method
                    }




                }
                finally
                {
                    Memory.ReleaseComObject(column);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(unboundGrid);
                    Memory.ReleaseComObject(findTbx);
                    Memory.ReleaseComObject(items);

                }

            }
        }

        /// <summary>
        /// For selectBtn, the form closes only if at least one row is selected; otherwise an error
        /// shows on the status bar and the form stays open. The return skips the cancel check.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {


            if (!FormExists(FormUID)) return;
            var frm = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "selectBtn")
            {
                try
                {
                    var rowNumbers = GetSelectedRowNumbers(frm);
                    if (rowNumbers.Count > 0)
                    {

                        PassEvent(frm, rowNumbers);
                    }
                    else
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                catch (Exception ex)
                {
                    // Shows the exception message after a translated prefix, and the form stays
                    // open.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                return;
            }
            // Closes the form without storing any values, so whatever result was stored before is
            // left as it is.
            if (itemEvent.ItemUID == "cancelBtn")
            {
                frm.Visible = false;
                frm.Close();

            }

        }

        /// <summary>
        /// Walks the application's Forms collection and returns true on the first form whose
        /// UniqueID equals the UID.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            var enumerator = ConnectionHolder.Application.Forms.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var form = enumerator.Current as SAPbouiCOM.Form;
                if (form != null && form.UniqueID == FormUid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A plain after-click on a non-header grid cell is turned into a click on that row's
        /// RowsHeader, which selects the whole row. Leaving out RowsHeader clicks keeps the header
        /// click made here from entering this branch again.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.EventType == BoEventTypes.et_CLICK && itemEvent.InnerEvent == false && itemEvent.BeforeAction == false
               && itemEvent.ColUID != "RowsHeader" && itemEvent.Row >= 0 && itemEvent.ItemUID == "grid")
            {
                var frm = itemEvent.CurrentForm;

                ((SAPbouiCOM.Grid)frm.Items.Item("grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row);
            }

        }

        /// <summary>
        /// Cancels header clicks on rows that are not leaves, so those rows cannot be selected.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0 && itemEvent.ColUID == "RowsHeader")
            {
                if (!((Grid)ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific).Rows.IsLeaf(itemEvent.Row))
                    this.SetBubbleEvent(false);
            }

        }

        /// <summary>
        /// A double click picks only the clicked row. It is first mapped from its display position
        /// to its DataTable index, then stored and the form closed, in the same way as PassEvent.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
            {
                try
                {
                    var frm = itemEvent.CurrentForm;
                    var rowNumbers = new List<int> { ((Grid)frm.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row) };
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
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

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

        /// <summary>
        /// Character 13 is Enter. Enter uses the grid's current selection, just like the select
        /// button.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CharPressed == 13)
            {
                var frm = itemEvent.CurrentForm;
                try
                {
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
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }


            }
        }

        /// <summary>
        /// Records the sorted column's UID in SortColUID so that later find-box searches use that
        /// column. The COM objects are released before the base handler runs.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var dataSources = itemEvent.CurrentForm.DataSources;
            var userDSs = dataSources.UserDataSources;
            var sortUDS = userDSs.Item("SortColUID");
            try
            {

                sortUDS.Value = itemEvent.ColUID;

            }
            finally
            {
                Memory.ReleaseComObject(sortUDS, userDSs, dataSources);
                base.OnGridSortAfter(FormUID, ref itemEvent);
            }
        }

        /// <summary>
        /// Accepts only events from forms whose FormTypeEx equals the same string that is given to
        /// EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
        }

        /// <summary>
        /// Reads the selected rows in the order they were selected and converts each one to its
        /// DataTable index. Distinct drops repeated indices but keeps the first one seen, so the
        /// result stays in selection order. With nothing selected, the list is empty.
        /// </summary>
        private List<int> GetSelectedRowNumbers(SAPbouiCOM.Form form)
        {
            List<int> rowNumbers = new List<int>();
            var grid = form.Items.Item("grid").Specific as Grid;
            for (int x = 0; x < grid.Rows.SelectedRows.Count; x++)
            {
                rowNumbers.Add(grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(x, BoOrderType.ot_SelectionOrder)));
            }
            return rowNumbers.Distinct().ToList();


        }

        private string GetFindColumnName(SAPbouiCOM.Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;

        }
        /// <summary>
        /// Holds an empty value until a grid sort event has set it, and in that case callers fall
        /// back to FndColUID.
        /// </summary>
        private string GetSortedColumnName(SAPbouiCOM.Form form)
        {
            return form.DataSources.UserDataSources.Item("SortColUID").Value;

        }


    }
}
