/*
 * Handles item events for the data selector form, letting the user search the grid, pick rows and
 * return them to the caller. HandleEvent limits dispatch to forms of type DORBEFEN_DataSelector.
 * The select button, Enter and double-click all follow the same path: they collect data table row
 * indexes, pass them to DataSelectorForm.SetValues, and copy DataSelectorForm.Values into
 * DataSelectorHolder, then hide and close the form. If Representations has an entry under the
 * form's UniqueID, the values go there; otherwise they go to the shared DataSelectorHolder.Values.
 * Grid clicks are redirected to the row header so a cell click selects its row. Closing the form
 * clears its "dataTable" data table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Applications.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    [EnableEvent("DORBEFEN_DataSelector")]
    internal class DataSelectorEventHandler : ApplicationItemEvent
    {
        public DataSelectorEventHandler()
        {
            // Gives each handler instance an empty selectedRows list; OnItemPressedBefore declares
            // a local of the same name, which hides this field inside that method.
            selectedRows = new List<int>();
        }

        /// <summary>
        /// Hands the chosen data table row indexes to the caller, then hides and closes the form.
        /// The Representations lookup decides where the values land: a form opened with a
        /// registered representation gets its own Values, and any other form writes the shared
        /// DataSelectorHolder.Values. The Enter and double-click handlers repeat these steps
        /// inline, so a change here must be made there too.
        /// </summary>
        public static void PassEvent(Form frm, List<int> rowNumbers)
        {
            if (CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations.ContainsKey(frm.UniqueID))
            {
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations[frm.UniqueID].Values = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Values;
            }
            else
            {
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Values = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Values;
            }
            frm.Visible = false;
            frm.Close();
        }

        /// <summary>
        /// Returns the grid row (not data table row) of the first value in searchByColumn matching
        /// textToFind, or -1. A first pass looks for a case-insensitive, invariant-culture exact
        /// match, and only if none is found does a second pass look for values starting with the
        /// text. For an empty textToFind, the prefix pass matches grid row 0. The grid's row
        /// collection and data table are released in the finally block whatever the outcome.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            GridRows rows = grid.Rows;
            DataTable dataTable = grid.DataTable;

            try
            {
                bool isMatch = false;

                int rowCount = rows.Count;
                int index = 0;
                int dataTableRowIndex;

                // An empty grid must return here, because the do-while body always runs once and
                // would ask for grid row 0.
                if (rowCount == 0)
                {
                    return -1;
                }

                do
                {
                    // Reads the value from the data table row that GetDataTableRowIndex maps the
                    // current grid row to, so the search follows the grid's displayed order.
                    // Convert.ToString turns a null value into an empty string, so the comparison
                    // never sees null.
                    dataTableRowIndex = grid.GetDataTableRowIndex(index++);
                    isMatch = ((string)Convert.ToString(dataTable.GetValue(searchByColumn, dataTableRowIndex)))
                        .Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);

                } while (!isMatch && index < rowCount);

                if (!isMatch)
                {
                    // not found an exact match, so search for match with text at the beginning
                    index = 0;

                    do
                    {
                        dataTableRowIndex = grid.GetDataTableRowIndex(index++);
                        isMatch = ((string)Convert.ToString(dataTable.GetValue(searchByColumn, dataTableRowIndex)))
                            .StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);

                    } while (!isMatch && index < rowCount);
                }

                if (isMatch)
                {
                    // The loop post-increments index, so the match sits one before it. For
                    // example, with a match at grid row 1, index goes 0→1 on the miss at row 0 and
                    // 1→2 on the hit, and 2 - 1 gives 1.
                    return (index - 1);
                }

                return -1;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
            }
        }

        /// <summary>
        /// On each key down in findTbx, looks up the search column from the FndColUID user data
        /// source and searches the grid for the box's current text. If a row is found, it clicks
        /// that row's RowsHeader cell, the same call OnClickAfter uses to select a row. The form
        /// must still be open, which FormExists checks.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormExists(FormUID))
            {
                var frm = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "findTbx")
                {
                    var items = frm.Items;
                    Grid grid = items.Item("grid").Specific;
                    var columns = grid.Columns;
                    var column = columns.Item("RowsHeader");
                    EditText findTbx = items.Item("findTbx").Specific;
                    try
                    {
                        var searchByColumnName = GetFindColumnName(frm);

                        int rowIndex = GetFirstFindIndex(grid, findTbx.Value, searchByColumnName);

                        try
                        {
                            // When there is no match (-1), the selection is left unchanged.
                            if (rowIndex >= 0)
                            {
                                column.Click(rowIndex);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    finally
                    {
                        // Releases every COM wrapper taken above, including when the search
                        // throws. The exception itself still propagates to the caller.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(findTbx);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    }
                }
            }
        }

        /// <summary>
        /// selectBtn returns the selected rows through PassEvent. When nothing is selected, a
        /// translated error is shown in the status bar and the form stays open. Any exception is
        /// reported there with its message rather than rethrown. cancelBtn hides and closes the
        /// form without writing any values to DataSelectorHolder.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormExists(FormUID))
            {
                var fr = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        List<int> selectedRows = GetSelectedRowNumbers(fr);
                        if (selectedRows.Count > 0)
                        {
                            PassEvent(fr, selectedRows);
                        }
                        else
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"),
                                                        SAPbouiCOM.BoMessageTime.bmt_Short,
                                                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                            string.Format("{0}: {1}",
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message),
                            SAPbouiCOM.BoMessageTime.bmt_Short,
                            SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                }
                if (itemEvent.ItemUID == "cancelBtn")
                {
                    fr.Visible = false;
                    fr.Close();
                }
            }
        }

        /// <summary>
        /// Turns a plain, non-inner click on a grid cell into a click on that row's RowsHeader
        /// cell, so clicking anywhere in a row selects it. Rows below zero are ignored. Clicks
        /// already on the RowsHeader column are left to OnClickBefore, so the header click issued
        /// here does not pass this filter.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.EventType == SAPbouiCOM.BoEventTypes.et_CLICK
                    && !itemEvent.InnerEvent
                    && !itemEvent.BeforeAction
                    && itemEvent.ColUID != "RowsHeader"
                    && itemEvent.Row >= 0)
                {
                    if (itemEvent.ItemUID == "grid")
                    {
                        var frm = itemEvent.CurrentForm;

                        Grid grid = (Grid)frm.Items.Item("grid").Specific;
                        grid.Columns.Item("RowsHeader").Click(itemEvent.Row);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Check if a form exists
        /// </summary>
        /// <param name="FormUid"></param>
        /// <returns>True if the form exists</returns>
        private bool FormExists(string FormUid)
        {
            // Walks every open form in the application and compares UniqueID, so the cost grows
            // with the number of open forms. It returns false when no form has the given UID.
            var items = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.GetEnumerator();
            while (items.MoveNext())
            {
                var form = items.Current as Form;
                if (form != null)
                    if (form.UniqueID == FormUid)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// For a RowsHeader click on a grid row that Rows.IsLeaf reports is not a leaf, calls
        /// SetBubbleEvent(false). This keeps such rows out of the selection that
        /// GetSelectedRowNumbers later reads.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grid")
                {
                    if (itemEvent.Row >= 0 && itemEvent.ColUID == "RowsHeader")
                    {
                        Grid g = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific;
                        if (!g.Rows.IsLeaf(itemEvent.Row))
                        {
                            SetBubbleEvent(false);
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
        /// Double-click returns only the row under the cursor, ignoring any other selected rows.
        /// Note itemEvent.Row is mapped to its data table row, as the other paths do.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
            {
                try
                {
                    var fr = itemEvent.CurrentForm;
                    // Maps the double-clicked grid row to its data table row, so the list holds
                    // exactly that one index.
                    List<int> rowNumbers=new List<int>() { ((Grid)fr.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row) };
                    if (rowNumbers.Count > 0)
                    {
                        // Same holder choice as PassEvent, keyed by the event's FormUID.
                        if (CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations.ContainsKey(FormUID))
                        {
                            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                            CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations[FormUID].Values = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Values;
                        }
                        else
                        {
                            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                            CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Values = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Values;
                        }
                        fr.Visible = false;
                        fr.Close();
                    }
                    else
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"),
                                                    SAPbouiCOM.BoMessageTime.bmt_Short,
                                                    SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("{0}: {1}",
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message),
                        SAPbouiCOM.BoMessageTime.bmt_Short,
                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Empties the form's "dataTable" before the close goes ahead. An exception here is
                // rethrown unchanged.
                itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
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
        /// Character 13 is Enter, which confirms the current grid selection the same way selectBtn
        /// does. Unlike the button path, this handler does not call FormExists first. Writing to
        /// the holder and closing the form happen only when at least one row is selected.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CharPressed == 13)
                {
                    var fr = itemEvent.CurrentForm;
                    try
                    {
                        List<int> rowNumbers = GetSelectedRowNumbers(fr);
                        if (rowNumbers.Count > 0)
                        {
                            if (CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations.ContainsKey(FormUID))
                            {
                                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                                CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Representations[FormUID].Values = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Values;
                            }
                            else
                            {
                                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.SetValues(rowNumbers);
                                CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Values = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Values;
                            }
                            fr.Visible = false;
                            fr.Close();
                        }
                        else
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"),
                                                        SAPbouiCOM.BoMessageTime.bmt_Short,
                                                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                            string.Format("{0}: {1}",
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message),
                            SAPbouiCOM.BoMessageTime.bmt_Short,
                            SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_DataSelector reach the handlers in this class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Collects the selected grid rows in the order they were selected and maps each to its
        /// data table row index. Repeated indexes are removed with Distinct. With no selection, the
        /// result is an empty list, which every caller treats as "no row selected".
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            List<int> rowNumbers = new List<int>();

            Grid grid = (Grid)form.Items.Item("grid").Specific;

            for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
            {
                rowNumbers.Add(grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
            }
            return rowNumbers.Distinct().ToList();
        }

        /// <summary>
        /// Reads the search column name from the FndColUID user data source. GetFirstFindIndex
        /// passes this value to DataTable.GetValue, so it must name a column of the grid's data
        /// table.
        /// </summary>
        private string GetFindColumnName(Form form)
        {
            var columnName = form.DataSources.UserDataSources.Item("FndColUID").Value;
            return columnName;
        }
    }
}
