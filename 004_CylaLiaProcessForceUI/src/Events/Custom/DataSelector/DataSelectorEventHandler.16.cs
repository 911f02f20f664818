/*
 * Handles UI events for the SAP Business One form of type DORBEFEN_DataSelector, a picker whose
 * grid rows the user chooses and whose choice is handed back through DataSelectorHolder. The
 * select button, Enter on the form and a double click on a grid row each finish a selection; the
 * cancel button only closes the form. Each finishing path maps grid rows to data table row
 * indices, calls DataSelectorForm.SetValues and then copies DataSelectorForm.Values either into
 * the DataSelectorHolder.Representations entry keyed by the form's UniqueID or, when there is
 * none, into DataSelectorHolder.Values. Typing in the find box selects the first matching row,
 * cell clicks are turned into row header clicks, and the form's data table is cleared before it
 * closes.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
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

    [EnableEvent("DORBEFEN_DataSelector")]
    internal partial class DataSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts selectedRows as an empty list, so it is non-null from construction on.
        /// </summary>
        public DataSelectorEventHandler()
        {
            this.selectedRows = new List<int>();
        }

        /// <summary>
        /// Stores rowNumbers, which must already be data table row indices, as the selection result
        /// and then closes frm. Exceptions are rethrown unchanged.
        /// </summary>
        public static void PassEvent(Form frm, List<int> rowNumbers)
        {
            try
            {
                // A form registered in Representations under its UniqueID gets its own result
                // slot; any other form writes to the shared DataSelectorHolder.Values.
                if (DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
                {
                    // SetValues must run before Values is read, because the result is taken from
                    // DataSelectorForm's static Values after the call.
                    DataSelectorForm.SetValues(rowNumbers);
                    DataSelectorHolder.Representations[frm.UniqueID].Values = DataSelectorForm.Values;
                }
                else
                {
                    DataSelectorForm.SetValues(rowNumbers);
                    DataSelectorHolder.Values = DataSelectorForm.Values;
                }

                // The form is hidden first and then closed, the same order used by every closing
                // path here.
                frm.Visible = false;
                frm.Close();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the visual grid row of the first row whose searchByColumn value equals
        /// textToFind ignoring case, else the first whose value starts with it, else -1. An exact
        /// match anywhere wins over an earlier prefix match: for values "ab", "abc" and text "abc"
        /// the result is 1; for text "a" the first pass finds nothing and the second returns 0.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            GridRows rows = grid.Rows;
            DataTable dataTable = grid.DataTable;

            try
            {
                bool found = false;

                int rowCount = rows.Count;
                int i = 0;

                // An empty grid returns -1 without reading any cell.
                if (rowCount == 0)
                {
                    return -1;
                }

                while (!found && i < rowCount)
                {
                    // i is post-incremented, so once a row matches i already points one past it.
                    int dataTableIndex = grid.GetDataTableRowIndex(i++);
                    found = Convert.ToString(dataTable.GetValue(searchByColumn, dataTableIndex)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                }

                // The prefix pass restarts from the first row only when the exact pass failed;
                // after an exact match found stays true and the second loop is skipped.
                if (!found)
                {
                    i = 0;
                }

                while (!found && i < rowCount)
                {
                    int dataTableIndex = grid.GetDataTableRowIndex(i++);
                    // An empty textToFind matches every value here, so it selects row 0 whenever
                    // the grid has rows.
                    found = Convert.ToString(dataTable.GetValue(searchByColumn, dataTableIndex)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                }

                if (found)
                {
                    // Undoes the extra increment: a match on row 1 leaves i at 2, and 1 is
                    // returned.
                    return i - 1;
                }
                else
                {
                    //no match
                    return -1;
                }
            }
            finally
            {
                // Runs on every exit, including the early -1 return for an empty grid.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
            }
        }

        /// <summary>
        /// After a key goes down in the find box, searches the grid column named by the FndColUID
        /// user data source and selects the first match by clicking its row header.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Stops quietly when no open application form has this UID.
                if (!FormExists(FormUID))
                {
                    return;
                }

                Form frm = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "findTbx")
                {
                    Items items = frm.Items;
                    Grid grid = items.Item("grid").Specific as Grid;
                    GridColumns columns = grid.Columns;

                    // Clicking a row in the RowsHeader column is what selects that grid row.
                    GridColumn column = columns.Item("RowsHeader");
                    EditText tbx = items.Item("findTbx").Specific as EditText;

                    try
                    {
                        String searchByColumn = GetFindColumnName(frm);

                        // The result is a visual grid row, not a data table index, which is what
                        // column.Click expects.
                        int row = GetFirstFindIndex(grid, tbx.Value, searchByColumn);

                        try
                        {
                            if (row >= 0)
                            {
                                column.Click(row);
                            }
                        }
                        catch (Exception)
                        {
                            //a failed click is ignored
                        }
                    }
                    finally
                    {
                        // The COM objects taken above are handed to Memory.ReleaseComObject
                        // whether or not the search or the click succeeded.
                        Memory.ReleaseComObject(column);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(grid);
                        Memory.ReleaseComObject(tbx);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before the pressed button's default action: selectBtn finishes the selection
        /// through PassEvent, cancelBtn closes the form without storing a result.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!FormExists(FormUID))
                {
                    return;
                }

                Form frm = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        List<int> rowNumbers = GetSelectedRowNumbers(frm);

                        // With no row selected the form stays open and a translated error is shown
                        // on the status bar.
                        if (rowNumbers.Count > 0)
                        {
                            PassEvent(frm, rowNumbers);
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors while reading or storing the selection are shown on the status
                        // bar instead of being thrown, and the form stays open.
                        ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), e.Message), BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                    }
                }

                if (itemEvent.ItemUID == "cancelBtn")
                {
                    frm.Visible = false;
                    frm.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Turns a user click on any grid cell into a click on that row's header, so clicking
        /// anywhere in a row selects the whole row.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a direct after-action click on a real row (Row >= 0) outside RowsHeader
                // qualifies; a click on the row header itself is not forwarded again.
                if (itemEvent.EventType == BoEventTypes.et_CLICK && !itemEvent.InnerEvent && (!itemEvent.BeforeAction) && itemEvent.ColUID != "RowsHeader" && itemEvent.Row >= 0 && itemEvent.ItemUID == "grid")
                {
                    Form frm = itemEvent.CurrentForm;

                    Grid grid = (Grid)frm.Items.Item("grid").Specific;

                    grid.Columns.Item("RowsHeader").Click(itemEvent.Row);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true when any open application form has UniqueID equal to FormUid; entries that
        /// are not a Form are skipped.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            System.Collections.IEnumerator enum_forms = ConnectionHolder.Application.Forms.GetEnumerator();
            while (enum_forms.MoveNext())
            {
                SAPbouiCOM.Form frm = enum_forms.Current as SAPbouiCOM.Form;
                if (frm != null)
                {
                    if (frm.UniqueID == FormUid)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Before a row header click on the grid goes through, checks whether the clicked row is a
        /// leaf of the grid's row tree.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0 && itemEvent.ColUID == "RowsHeader")
                {
                    Grid mygrid = ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific;
                    if (!(mygrid.Rows.IsLeaf(itemEvent.Row)))
                    {
                        // For a non-leaf row the event is not bubbled, so the click does not go on
                        // to select it.
                        base.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Finishes the selection with the double-clicked row alone, storing it in the same slot
        /// PassEvent would use and closing the form.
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

                        // A double click returns only the row under the pointer, whatever else is
                        // selected. The row is mapped through GetDataTableRowIndex, like the other
                        // selection paths.
                        List<int> rowNumbers = new List<int>() { ((Grid)frm.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row) };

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

                            // The return skips the status bar message below once the form is
                            // closed.
                            frm.Visible = false;
                            frm.Close();

                            return;
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), e.Message), BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears the form's data table named dataTable before the form closes.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Character code 13 is Enter: pressing it anywhere on the form finishes the
                // selection like the select button.
                if (itemEvent.CharPressed == 13)
                {
                    Form frm = itemEvent.CurrentForm;

                    try
                    {
                        // Same selection path as selectBtn, but the storing and closing are done
                        // inline with FormUID as the lookup key.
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

                            return;
                        }
                        else
                        {
                            // Nothing selected: the form stays open and an error is shown.
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), e.Message), BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms whose FormTypeEx is DORBEFEN_DataSelector reach this
            // handler's overrides.
            return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
        }

        /// <summary>
        /// NOTE: DataTable should be equal to grid, or else it may cause Exception in parsing
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            // Returns an empty list when no grid row is selected.
            List<int> returnList = new List<int>();

            Grid grid = form.Items.Item("grid").Specific as Grid;

            // Rows are read in the order the user selected them, and each visual row is mapped to
            // its data table row.
            for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
            {
                returnList.Add(grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder)));

            }
            // Duplicate data table indices are removed, so each row is stored at most once.
            return returnList.Distinct().ToList();
        }

        /// <summary>
        /// The FndColUID user data source holds the column name searched by the find box.
        /// </summary>
        private String GetFindColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }
    }
}
