/*
 * Runs the item events of forms whose FormTypeEx is "DORBEFEN_DataSelector": a grid pick list
 * where the user marks rows and confirms them. Confirming, by the select button, the Enter key or
 * a double-click on a row, turns grid rows into data-table row indexes and hands them to
 * DataSelectorForm.SetValues. DataSelectorForm.Values then goes into the
 * DataSelectorHolder.Representations entry keyed by the form's UniqueID, or into the shared
 * DataSelectorHolder.Values when no such entry exists, and the form is hidden and closed. Typing
 * in findTbx jumps to the first matching row of the last sorted column, or of the FndColUID column
 * when nothing has been sorted. OnGridSortAfter records that column in SortColUID.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    /// <summary>
    /// Bound to the DORBEFEN_DataSelector form type; HandleEvent applies the same FormTypeEx test
    /// to each incoming event.
    /// </summary>
    [EnableEvent("DORBEFEN_DataSelector")]
    internal class DataSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts the selectedRows list empty.
        /// </summary>
        public DataSelectorEventHandler() : base() { 
            selectedRows = new List<int>();
        }
        /// <summary>
        /// Stores the chosen data-table row indexes and then closes the form. The per-form
        /// Representations entry takes priority over the shared DataSelectorHolder.Values, so a
        /// form that has its own entry never writes the shared slot.
        /// </summary>
        public static void PassEvent(Form frm, List<int> rowNumbers)
        {
            try
            {
                if (CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
                {
                    DataSelectorForm.SetValues(rowNumbers);
                    CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations[frm.UniqueID].Values = DataSelectorForm.Values;
                }
                else
                {
                    DataSelectorForm.SetValues(rowNumbers);
                    Core.UI.Tools.DataSelector.DataSelectorHolder.Values = DataSelectorForm.Values;
                }
                // The form is hidden before Close is called.
                frm.Visible = false;
                frm.Close();
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Returns the grid row index, not the data-table index, of the first row whose
        /// searchByColumn value matches textToFind, or -1. The first pass looks for a whole-value
        /// match ignoring case; only if that fails does the second pass accept a prefix match.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, String textToFind, String searchByColumn)
        {
            GridRows gridRows = grid.Rows;
            DataTable DT = grid.DataTable;
            try
            {
                bool found = false;
                int rowCount = gridRows.Count;
                int i = 0;
                // Stops an empty grid here, before the do-while reads row 0.
                if (rowCount == 0) return -1;
                do
                {
                    // i counts from 1, so i - 1 is the grid row being tested and i reaches
                    // rowCount on the last row.
                    i++;
                    // Grid order can differ from data-table order after sorting, so each grid row
                    // is mapped to its data-table row before its value is read.
                    int dataTableIndex = grid.GetDataTableRowIndex(i - 1);
                    found = Convert.ToString(DT.GetValue(searchByColumn, dataTableIndex)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                }
                while (!found && i < rowCount);
                if (!found)
                {
                    // Second pass, prefix match. Example with rows "Apple", "apricot", "Banana"
                    // and search "ap": pass one finds nothing; pass two stops at i = 1 and 0 is
                    // returned. Searching "banana" stops pass one at i = 3 and returns 2. An empty
                    // search is always a prefix match, so it returns 0 when no cell is empty.
                    i = 0;
                    do
                    {
                        i++;
                        int dataTableIndex = grid.GetDataTableRowIndex(i - 1);
                        found = Convert.ToString(DT.GetValue(searchByColumn, dataTableIndex)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                    }
                    while (!found && i < rowCount);
                }
                return found ? i - 1 : -1;
            }
            finally
            {
                // The finally releases both COM wrappers whether a match was found or not.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DT);
            }
        }

        /// <summary>
        /// Each key press in findTbx repeats the search with the box's current text and selects the
        /// found row.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Events can arrive for a form UID that is no longer open, so those events are
                // ignored.
                if (!FormExists(FormUID)) return;
                Form form = itemEvent.CurrentForm;
                if(itemEvent.ItemUID == "findTbx")
                {
                    Items items = form.Items;
                    Grid grid = items.Item("grid").Specific;
                    SAPbouiCOM.GridColumns Cols = grid.Columns;
                    SAPbouiCOM.GridColumn RowHeaderCol = Cols.Item("RowsHeader");
                    EditText FindTB = items.Item("findTbx").Specific;
                    try
                    {
                        String sortColName = GetSortedColumnName(form);
                        String findColName = GetFindColumnName(form);
                        // The recorded sort column wins. FndColUID is used only when SortColUID is
                        // null or empty.
                        int indexFound = GetFirstFindIndex(grid, FindTB.Value, string.IsNullOrEmpty(sortColName) ? findColName : sortColName);
                        try
                        {
                            // Clicking the row header selects that row. An error from the click is
                            // swallowed, so a failed selection does not end the key handling.
                            if (indexFound >= 0) RowHeaderCol.Click(indexFound);
                        }
                        catch(Exception)
                        { 
                        }
                    }
                    finally
                    {
                        // Releases every COM object taken above, even when the search throws.
                        Core.DI.Tools.Memory.ReleaseComObject(RowHeaderCol);
                        Core.DI.Tools.Memory.ReleaseComObject(Cols);
                        Core.DI.Tools.Memory.ReleaseComObject(grid);
                        Core.DI.Tools.Memory.ReleaseComObject(FindTB);
                        Core.DI.Tools.Memory.ReleaseComObject(items);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// The select button confirms the marked rows, and the cancel button closes the form
        /// without storing any values.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                if (!FormExists(FormUID)) return;
                Form form = itemEvent.CurrentForm;
                if(itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        List<int> selectedRows = GetSelectedRowNumbers(form);
                        // With no marked rows the form stays open and a translated error appears
                        // in the status bar.
                        if (selectedRows.Count > 0)
                        {
                            PassEvent(form, selectedRows);
                        }
                        else
                        {
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while selecting are shown in the status bar instead of being
                        // rethrown, so the form stays open.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"),ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                }
                if(itemEvent.ItemUID == "cancelBtn")
                {
                    // Cancel leaves DataSelectorHolder untouched.
                    form.Visible = false;
                    form.Close();
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Turns a plain click on any grid cell into a row selection by clicking that row's header.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reacts only to the user's own after-click on a data row (Row >= 0) outside the
                // RowsHeader column, skipping inner events and before-action phases.
                if (itemEvent.EventType == BoEventTypes.et_CLICK && !itemEvent.InnerEvent && !itemEvent.BeforeAction && itemEvent.ColUID != "RowsHeader" && itemEvent.Row >= 0 && itemEvent.ItemUID == "grid")
                {
                    var form = itemEvent.CurrentForm;
                    ((Grid)form.Items.Item("grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row);
                }
            }
            catch (Exception)
            {
                throw;

            }
        }

        /// <summary>
        /// The PostSharp Log aspect is switched off for this method.
        /// </summary>
        [Log(AttributeExclude = true)]
        private bool FormExists(string FormUid)
        {
            // Walks every open form of the application and compares UniqueIDs; returns false when
            // none matches.
            var forms = Core.Connection.ConnectionHolder.Application.Forms.GetEnumerator();
            while(forms.MoveNext())
            {
                if (forms.Current is Form form && form.UniqueID == FormUid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Cancels a click on the row header of a row that is not a leaf, such as a group row, so
        /// that row cannot be selected.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0 && itemEvent.ColUID == "RowsHeader"
                    && Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific is SAPbouiCOM.Grid gridColumn
                    && !gridColumn.Rows.IsLeaf(itemEvent.Row))
                    SetBubbleEvent(false);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Same storing and closing steps as PassEvent, but keyed by FormUID.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A double-click confirms just the clicked row. itemEvent.Row is mapped through
                // GetDataTableRowIndex first.
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        // The list always holds exactly the one data-table index of the
                        // double-clicked row.
                        List<int> selectedRows = new List<int> { ((Grid)form.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row) };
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
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown in the status bar and not rethrown.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }

                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Empties the form's "dataTable" data table before the form closes.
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

        /// <summary>
        /// Does nothing beyond the base contract.
        /// </summary>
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

        /// <summary>
        /// Does nothing beyond the base contract.
        /// </summary>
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

        /// <summary>
        /// Character 13 (carriage return, the Enter key) confirms the current selection from
        /// anywhere on the form. After typing in findTbx has selected a row, Enter therefore picks
        /// that row.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CharPressed == 13)
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Same flow as the select button: store the values and close the form, or
                        // show a status-bar error when no row is marked.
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
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Records the column the grid was just sorted by, so later searches in findTbx look in
        /// that column.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var dataSources = itemEvent.CurrentForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("SortColUID");
                try
                {
                    userDataSource.Value = itemEvent.ColUID;
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    // Running the base handler inside finally means it still runs when writing
                    // SortColUID throws.
                    base.OnGridSortAfter(FormUID, ref itemEvent);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// Accepts only events from DORBEFEN_DataSelector forms, so no other form reaches these
        /// overrides.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Maps each marked grid row, taken in selection order, to its data-table row and removes
        /// duplicate indexes. An empty selection yields an empty list, which callers report as "no
        /// row selected".
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            List<int> result = new List<int>();
            var _Grid = (Grid)form.Items.Item("grid").Specific;
            for (int i = 0; i < _Grid.Rows.SelectedRows.Count; i++)
            {
                // On a sorted grid, marked grid rows 4 and 1 might map to data-table rows 7 and 2;
                // the stored values follow the data-table indexes.
                result.Add(_Grid.GetDataTableRowIndex(_Grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
            }
            return result.Distinct().ToList();
        }

        /// <summary>
        /// The FndColUID user data source holds the column searched when no sort column is
        /// recorded.
        /// </summary>
        private string GetFindColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }

        /// <summary>
        /// Reads the column UID last written by OnGridSortAfter.
        /// </summary>
        private string GetSortedColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("SortColUID").Value;
        }
    }
}
