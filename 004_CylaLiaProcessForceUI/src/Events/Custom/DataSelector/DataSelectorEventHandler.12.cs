/*
 * Drives a pick-list form whose grid lets the user choose rows and hand them back to the caller.
 * Typing in the find box jumps to the first row matching the text, in the column last sorted by or
 * else in a fixed find column. Clicking a cell selects its whole row, and clicks on group rows
 * that are not leaves are blocked. Rows are confirmed with the select button, a double click or
 * Enter, and then stored in DataSelectorHolder, either in the entry for this form's UID or in its
 * shared Values. The form is then hidden and closed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System;
using System.Collections.Generic;
using System.Linq;
using SAP = CylaLia.Core.Connection;
namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    /// <summary>
    /// The form type in the attribute matches the one HandleEvent checks, so both must change
    /// together.
    /// </summary>
    [EnableEvent("DORBEFEN_DataSelector")]
    internal class DataSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each handler instance starts with an empty selectedRows list.
        /// </summary>
        public DataSelectorEventHandler()
        {
            selectedRows = new List<int>();
        }
        /// <summary>
        /// Stores the chosen data-table row indexes and closes the form. SetValues must run before
        /// DataSelectorForm.Values is read, because that is the value copied into the holder.
        /// </summary>
        public static void PassEvent(SAPbouiCOM.Form frm, List<int> rowNumbers)
        {
            try
            {
                // If the holder has an entry for this form's UniqueID, the values go only to that
                // entry. Otherwise they go to the holder's shared Values.
                if (CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
                {
                    DataSelectorForm.SetValues(rowNumbers);
                    CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations[frm.UniqueID].Values = DataSelectorForm.Values;
                }
                else
                {
                    DataSelectorForm.SetValues(rowNumbers);
                    CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Values = DataSelectorForm.Values;
                }
                // The form is hidden before Close is called.
                frm.Visible = false;
                frm.Close();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
         /// <summary>
         /// Returns a visual grid row number, not a data-table index, or -1. A first pass looks for
         /// an exact case-insensitive match, and only if none is found does a second pass look for
         /// a prefix match. For example, with rows "ABC" and "AB" and the text "ab", the first pass
         /// hits row 1. With the text "a", the first pass finds nothing and the second returns row
         /// 0.
         /// </summary>
         private int GetFirstFindIndex(SAPbouiCOM.Grid grid, string textToFind, string searchByColumn)
        {
            var allrows = grid.Rows;
            var oDataTable = grid.DataTable;
            try
            {
                var found = false;
                var rowCount = allrows.Count;
                var currentRowNumber = 0;
                // An empty grid returns before either do-while loop, so GetDataTableRowIndex is
                // never called with row 0 of an empty grid.
                if (rowCount == 0) return -1;
                do
                {
                    // The row counter is post-incremented, so after a hit it points one past the
                    // match. That is why the result is currentRowNumber - 1.
                    var tableRowIndex = grid.GetDataTableRowIndex(currentRowNumber++);
                    found = Convert.ToString(oDataTable.GetValue(searchByColumn, tableRowIndex)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                } while (!found && currentRowNumber < rowCount);
                if (!found)
                {
                    currentRowNumber = 0;
                    do
                    {
                        var tableRowIndex = grid.GetDataTableRowIndex(currentRowNumber++);
                        found = Convert.ToString(oDataTable.GetValue(searchByColumn, tableRowIndex)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                    } while (!found && currentRowNumber < rowCount);
                }
                if (found) return (currentRowNumber - 1);
                return -1;
            }
            finally
            {
                // The COM wrappers taken at the start are released in the finally, on every return
                // path.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(allrows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataTable);
            }
        } 
        /// <summary>
        /// Runs after each key press in the find box and moves the grid selection to the first
        /// matching row.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (FormExists(FormUID))
                {
                    var frm = itemEvent.CurrentForm;
                    if(itemEvent.ItemUID=="findTbx")
                    {
                        var oItems = frm.Items;
                        // The grid is stored in a variable named oMatrix. Its RowsHeader column is
                        // used to select whole rows.
                        var oMatrix = ((SAPbouiCOM.Grid)oItems.Item("grid").Specific);
                        var oColumns = oMatrix.Columns;
                        var oColumn = oColumns.Item("RowsHeader");
                        var editText = (SAPbouiCOM.EditText)oItems.Item("findTbx").Specific;
                        try
                        {
                            var searchByColumn = GetSortedColumnName(frm);
                            var searchByColumnFind = GetFindColumnName(frm);
                            // The sorted column from OnGridSortAfter takes priority. FndColUID is
                            // used only when SortColUID is null or empty.
                            var index = this.GetFirstFindIndex(oMatrix, editText.Value, string.IsNullOrEmpty(searchByColumn) ? searchByColumnFind : searchByColumn);
                            try
                            {
                                // When there is no match (-1) the selection is left unchanged. An
                                // exception from Click is caught and dropped below, so it does not
                                // reach the outer handler.
                                if (index >= 0)
                                    oColumn.Click(index, false);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                        finally
                        {
                            // Released in order from child to parent: column, columns, grid, then
                            // the edit text and the items collection.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oColumn);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oColumns);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oMatrix);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oItems);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The select button confirms the current selection. An empty selection shows an error on
        /// the status bar and leaves the form open. Cancel closes the form without writing anything
        /// to DataSelectorHolder.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (FormExists(FormUID))
                {
                    var frm = itemEvent.CurrentForm;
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
                                SAP.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors while reading the selection or passing it on are reported on
                            // the status bar and are not rethrown, so the form stays open.
                            SAP.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                    }
                    if (itemEvent.ItemUID == "cancelBtn")
                    {
                        frm.Visible = false;
                        frm.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// A user click on any grid cell outside the row header, on a data row (Row &gt;= 0
        /// excludes the column header), is forwarded as a click on RowsHeader at the same row. This
        /// selects the whole row, which is what GetSelectedRowNumbers later reads.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.EventType == SAPbouiCOM.BoEventTypes.et_CLICK
                    && !itemEvent.InnerEvent
                    && !itemEvent.BeforeAction
                    && itemEvent.ColUID != "RowsHeader"
                    && itemEvent.Row >= 0
                    && itemEvent.ItemUID == "grid"
                )
                {
                    var frm = itemEvent.CurrentForm;
                    ((SAPbouiCOM.Grid)frm.Items.Item("grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Walks every open application form and compares UniqueIDs. It returns false when none
        /// matches, and the key and button handlers then do nothing.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            var enmerator = SAP.ConnectionHolder.Application.Forms.GetEnumerator();
            while (enmerator.MoveNext())
            {
                if (enmerator.Current is SAPbouiCOM.Form)
                {
                    var frm = (SAPbouiCOM.Form)enmerator.Current;
                    if (frm.UniqueID == FormUid)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A row-header click on a row that is not a leaf, such as a group row in a collapsed grid,
        /// is cancelled with SetBubbleEvent(false). As a result only leaf rows can be selected,
        /// including through the forwarded clicks from OnClickAfter.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0 && itemEvent.ColUID == "RowsHeader")
                {
                    if (!((SAPbouiCOM.Grid)SAP.ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific).Rows.IsLeaf(itemEvent.Row))
                    {
                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// A double click on a data row confirms just that one row, ignoring any other selected
        /// rows. It then follows the same holder logic as PassEvent, keyed by FormUID.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
                {
                    try
                    {

                        var frm = itemEvent.CurrentForm;
                        // Like the button and Enter paths, Row here is mapped with
                        // GetDataTableRowIndex. This list is never empty, so the else branch below
                        // cannot run.
                        List<int> rowNumbers = new List<int>() { ((SAPbouiCOM.Grid)frm.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row) };
                        if (rowNumbers.Count > 0)
                        {
                            if (CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations.ContainsKey(FormUID))
                            {
                                DataSelectorForm.SetValues(rowNumbers);
                                CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                            }
                            else
                            {
                                DataSelectorForm.SetValues(rowNumbers);
                                CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Values = DataSelectorForm.Values;
                            }
                            frm.Visible = false;
                            frm.Close();
                        }
                        else
                        {
                            SAP.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // As on the button path, failures are shown on the status bar rather than
                        // rethrown.
                        SAP.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Clears the form's "dataTable" before it closes. The selection paths call SetValues and
        /// copy the values before they call Close.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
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
        /// <summary>
        /// The body is empty, so nothing is done for this form after it loads.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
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
        /// The body is empty, so resizing the form has no special handling.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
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
        /// CharPressed 13 is the Enter key. There is no ItemUID check, so Enter anywhere in the
        /// form, including the find box, confirms the current grid selection in the same way as the
        /// select button.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CharPressed == 13)
                {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        List<int> rowNumbers = GetSelectedRowNumbers(frm);
                        if (rowNumbers.Count > 0)
                        {
                            // As in PassEvent, the entry for this form's UID takes priority over
                            // the holder's shared Values.
                            if (CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations.ContainsKey(FormUID))
                            {
                                DataSelectorForm.SetValues(rowNumbers);
                                CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                            }
                            else
                            {
                                DataSelectorForm.SetValues(rowNumbers);
                                CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Values = DataSelectorForm.Values;
                            }
                            frm.Visible = false;
                            frm.Close();
                        }
                        else
                        {
                            SAP.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are reported on the status bar and the form stays open.
                        SAP.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Saves the UID of the column just sorted into SortColUID, so later find-box searches
        /// match against that column.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var dataSources = itemEvent.CurrentForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var userDataSource1 = userDataSources.Item("SortColUID");
                try
                {
                    userDataSource1.Value = itemEvent.ColUID;
                }
                finally
                {
                    // The COM objects are released and the base handler is called in the finally,
                    // so both happen even if setting the value throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { userDataSource1, userDataSources, dataSources });
                    base.OnGridSortAfter(FormUID, ref itemEvent);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type DORBEFEN_DataSelector reach the overrides in this
                // class.
                return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Maps each selected visual row, in the order it was selected, to its data-table row, and
        /// removes duplicate indexes. For example, after a sort where grid row 2 maps to table row
        /// 5 and grid row 0 to table row 1, selecting row 2 and then row 0 gives 5 and 1. With
        /// nothing selected the list is empty, and callers show the "no row selected" message.
        /// </summary>
        private List<int> GetSelectedRowNumbers(SAPbouiCOM.Form form)
        {
            var indexes = new List<int>();
            var grid = ((SAPbouiCOM.Grid)form.Items.Item("grid").Specific);
            // Count and Item are read through grid.Rows.SelectedRows on each iteration, not
            // through a saved collection.
            for (var i = 0; i < grid.Rows.SelectedRows.Count; i++)
            {
                indexes.Add(grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, SAPbouiCOM.BoOrderType.ot_SelectionOrder)));
            }
            return indexes.Distinct().ToList();
        }
        /// <summary>
        /// Returns the column UID stored in the form's FndColUID user data source. It is used for
        /// searching only when no sort column is stored.
        /// </summary>
        private string GetFindColumnName(SAPbouiCOM.Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }
        /// <summary>
        /// Returns the column UID last written by OnGridSortAfter. GetFirstFindIndex searches this
        /// column whenever it is not empty.
        /// </summary>
        private string GetSortedColumnName(SAPbouiCOM.Form form)
        {
            return form.DataSources.UserDataSources.Item("SortColUID").Value;
        }
    }
}
