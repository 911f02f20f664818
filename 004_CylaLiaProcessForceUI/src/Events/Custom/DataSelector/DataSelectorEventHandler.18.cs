/*
 * Drives DORBEFEN_DataSelector forms, where the user picks rows from a grid named "grid" and the
 * picked rows are handed back. Selection can end through selectBtn, a double click on a row or the
 * Enter key. Each path maps grid rows to data-table rows and passes them to
 * DataSelectorForm.SetValues. It then stores DataSelectorForm.Values in the DataSelectorHolder
 * entry keyed by the form's UniqueID, or in DataSelectorHolder.Values if there is no entry, and
 * hides and closes the form. Typing in findTbx jumps to the first matching row, and clicks are
 * steered so that whole leaf rows get selected.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.SystemForms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System;
using System.Collections.Generic;
using System.Linq;
using SAP = SAPbouiCOM;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Extensions;

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    [EnableEvent("DORBEFEN_DataSelector")]
    partial class DataSelectorEventHandler : ApplicationItemEvent
    {
        public DataSelectorEventHandler()
        {
            // selectedRows starts as an empty list, so it is never null once the handler exists.
            selectedRows = new List<int>();
        }

        public static void PassEvent(SAP.Form frm, List<int> rowNumbers)
        {
            // A form registered in Representations gets the values in its own entry. Every other
            // form writes the single shared DataSelectorHolder.Values slot, so a later selection
            // there replaces an earlier one.
            if (DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
            {
                // Values is read only after SetValues has been given rowNumbers.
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
        /// Returns the grid row, not the data-table row, of the first row whose searchByColumn
        /// value equals textToFind, ignoring case. If no row equals it, the first row whose value
        /// starts with textToFind is returned instead. The result is -1 if neither kind of row
        /// exists or the grid is empty. Example with values "AB","A","ABC": text "a" gives 1,
        /// because an exact match beats the earlier prefix match at row 0. Text "abc" gives 2, and
        /// text "x" gives -1.
        /// </summary>
        int GetFirstFindIndex(SAP.Grid grid, string textToFind, string searchByColumn)
        {
            var rows = grid.Rows;
            var dataTable = grid.DataTable;

            try
            {
                var found = false;

                var rowCount = rows.Count;
                var rowIndex = 0;
                if (rowCount == 0)
                    return -1;

                do
                {
                    // Each grid row is mapped to its data-table row, because the grid's row order
                    // can differ from the data table's. rowIndex is advanced after use, so on a
                    // match it points one past the hit.
                    var dataTableRowIndex = grid.GetDataTableRowIndex(rowIndex++);
                    found = Convert.ToString(dataTable.GetValue(searchByColumn, dataTableRowIndex)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                } while (!found && rowIndex < rowCount);

                //second search
                if (found == false)
                    rowIndex = 0;
                // The prefix pass starts again from row 0 and runs only when the exact pass found
                // nothing.
                while (!found && rowIndex < rowCount)
                {
                    var dataTableRowIndex = grid.GetDataTableRowIndex(rowIndex++);
                    found = Convert.ToString(dataTable.GetValue(searchByColumn, dataTableRowIndex)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                }

                // Subtracting 1 undoes the post-increment. For example, a hit at row 1 leaves
                // rowIndex at 2 and returns 1.
                if (found)
                    return rowIndex - 1;
                return -1;

            }
            finally
            {
                // The COM wrappers for rows and the data table are released on every exit,
                // including the early -1 return for an empty grid.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Nothing happens unless a form with this UID is among the application's open forms.
            if (!FormExists(FormUID))
                return;
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "findTbx")
            {
                var items = form.Items;
                var grid = items.Item("grid").Specific as SAP.Grid;
                var columns = grid.Columns;
                var rowsHeaderColumn = columns.Item("RowsHeader");
                var textToFind = items.Item("findTbx").Specific as SAP.EditText;
                try
                {
                    // The column searched is whatever UID the FndColUID user data source holds at
                    // the moment of the key press.
                    var searchByColumn=GetFindColumnName(form);
                    var foundIndex = GetFirstFindIndex(grid, textToFind.Value, searchByColumn);
                    try
                    {
                        // Clicking the row header at the found grid row selects that row. With no
                        // match the selection stays as it is, and any error from the click is
                        // swallowed.
                        if (foundIndex >= 0)
                            rowsHeaderColumn.Click(foundIndex);
                        return;
                    }
                    catch (Exception ex)
                    {
                        return;
                    }
                }
                finally
                {
                    // Every COM object fetched above is released, whether or not the search found
                    // a row.
                    Memory.ReleaseComObject(rowsHeaderColumn);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(grid);
                    Memory.ReleaseComObject(textToFind);
                    Memory.ReleaseComObject(items);
                }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!FormExists(FormUID))
                return;
            var formItemUid = itemEvent.ItemUID;
            var currentForm = itemEvent.CurrentForm;
            // If selectBtn is pressed with no rows selected, a translated error appears in the
            // status bar and the form stays open. Any exception while reading or passing the rows
            // is also shown there, together with its message.
            if (formItemUid == "selectBtn")
            {
                try
                {
                    var rowNumbers = GetSelectedRowNumbers(currentForm);
                    if (rowNumbers.Count > 0)
                    {
                        PassEvent(currentForm, rowNumbers);
                    }
                    else
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"),SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error);
                }
                catch(Exception error)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), error.Message), SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error);
                }
            }
            else if (formItemUid == "cancelBtn")
            {
                // cancelBtn closes the form without storing anything in DataSelectorHolder.
                currentForm.Visible = false;
                currentForm.Close();
                return;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a user click, after the action and not an inner event, on a grid cell outside
            // the row-header column, with a row number of 0 or more, is handled. It is turned into
            // a click on that row's header, so the whole row becomes selected.
            if (itemEvent.EventType == SAP.BoEventTypes.et_CLICK && !itemEvent.InnerEvent && !itemEvent.BeforeAction
          && itemEvent.ColUID != "RowsHeader" && itemEvent.Row >= 0 && itemEvent.ItemUID == "grid")
            {
                var form = itemEvent.CurrentForm;
                ((form.Items.Item("grid").Specific as SAP.Grid).Columns.Item("RowsHeader")).Click(itemEvent.Row);
            }
        }
        /// <summary>
        /// Scans all open application forms for one whose UniqueID matches FormUid, and returns
        /// false if none does.
        /// </summary>
        bool FormExists(string FormUid)
        {
            foreach (var form in ConnectionHolder.Application.Forms.OfType<SAP.Form>())
                if (form.UniqueID == FormUid)
                    return true;
            return false;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A row-header click on a grid row that is not a leaf is cancelled with
            // SetBubbleEvent(false), so such rows cannot be selected through their header.
            if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0 && itemEvent.ColUID == "RowsHeader" && !(ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific as SAP.Grid).Rows.IsLeaf(itemEvent.Row))
            {
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// A double click returns just that row, whatever else is selected. itemEvent.Row is mapped
        /// to its data-table row before it is passed to SetValues, as GetSelectedRowNumbers does.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID=="grid" && itemEvent.Row>=0)
            {
                try { 
                    SAP.Form form = itemEvent.CurrentForm;
                    List<int> rowNumbers = new List<int>() { (form.Items.Item("grid").Specific as SAP.Grid).GetDataTableRowIndex(itemEvent.Row) };
                    if (rowNumbers.Count > 0)
                    {
                        // The values are stored under the same rule as in PassEvent: in the form's
                        // own Representations entry if it has one, otherwise in the shared
                        // DataSelectorHolder.Values.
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
                    else ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error);
                }
                catch (Exception error)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), error.Message), SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error);
                }
            }
            

        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            // The form's dataTable is emptied before the form closes, whichever path led to the
            // close.
            currentForm.DataSources.DataTables.Item("dataTable").Clear();
            
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // 13 is the Enter key's character code. Enter confirms the current grid selection just
            // as selectBtn does, with the same status-bar messages when no row is selected or an
            // error occurs.
            if (itemEvent.CharPressed == 13)
            {
                SAP.Form form = itemEvent.CurrentForm;
                try
                {
                    var rowNumbers = GetSelectedRowNumbers(form);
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
                    else ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error);
                }
                catch (Exception error)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), error.Message), SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only DORBEFEN_DataSelector forms reach the overrides in this class.
            return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
        }

        /// <summary>
        /// Collects the selected grid rows in the order the user selected them and maps each to its
        /// data-table row. Repeated indices are dropped, so mapped indices 3,1,3 become two
        /// entries. An empty selection gives an empty list, which callers report as "no row
        /// selected".
        /// </summary>
        List<int> GetSelectedRowNumbers(SAP.Form form)
        {
            var gridRowNumbers = new List<int>();
            var items = form.Items;
            var grid = items.Item("grid").Specific as SAP.Grid;
            var rows = grid.Rows;
            var selectedRows = rows.SelectedRows;
            try
            {
                for (var i = 0; i < selectedRows.Count; i++)
                    gridRowNumbers.Add(grid.GetDataTableRowIndex(selectedRows.Item(i, SAP.BoOrderType.ot_SelectionOrder)));
            }
            finally
            {
                // The COM objects are released even if mapping a row throws. The exception still
                // reaches the caller, whose catch shows it in the status bar.
                Memory.ReleaseComObject(selectedRows);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(grid);
                Memory.ReleaseComObject(items);
            }
            return gridRowNumbers.Distinct().ToList();

        }

        string GetFindColumnName(SAP.Form form)
        {
            // Returns the raw value of the FndColUID user data source, which the find box uses as
            // the UID of the column to search.
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }

    }
}
