/*
 * Drives a grid-based picker form of type DORBEFEN_DataSelector. Typing in findTbx moves the
 * selection to the first row whose value in the search column matches the typed text, first
 * exactly and then as a prefix. Clicking a cell selects its whole row, and group rows are kept
 * from being selected. Pressing selectBtn or Enter confirms the selected rows, and a double-click
 * confirms the clicked row. Each of these converts grid rows to data table row indexes, passes
 * them through DataSelectorForm.SetValues, stores the result in DataSelectorHolder, then hides and
 * closes the form. A sort stores its column in the SortColUID user data source, and later searches
 * use that column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using Translations = CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.DataSelector
{
    [EnableEvent("DORBEFEN_DataSelector")]
    internal class DataSelectorEventHandler : ApplicationItemEvent
    {
        public DataSelectorEventHandler()
        {
            selectedRows = new List<int>();
        }

        /// <summary>
        /// Hands the chosen rows back and closes the picker. SetValues must run before
        /// DataSelectorForm.Values is read, because that property is what gets stored. The result
        /// goes to the representation keyed by this form's UniqueID when DataSelectorHolder has
        /// one, otherwise to the holder's shared Values. rowNumbers are expected to be data table
        /// indexes, as GetSelectedRowNumbers produces them.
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the visual grid row of the first match, or -1 for an empty grid or no match. The
        /// first pass needs a case-insensitive exact match and the second accepts a prefix, so an
        /// exact hit further down beats an earlier prefix hit. Example: rows "AB", "ABC" with text
        /// "abc" give 1 in the first pass; text "a" finds no exact match, then "AB" matches in the
        /// second pass and gives 0. Empty text matches the first row in the prefix pass unless a
        /// cell is exactly empty.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            GridRows gridRows = grid.Rows;
            DataTable dataTable = grid.DataTable;
            bool found;
            try
            {
                found = false;
                int rowCount = gridRows.Count;
                int rowNumber = 0;
                if (rowCount == 0)
                    return -1;

                do
                {
                    // Each visual row is mapped to its data table row, so the comparison reads the
                    // right value after sorting. The post-increment leaves rowNumber one past the
                    // hit, which is why the result is rowNumber - 1.
                    int dataTableRowIndex = grid.GetDataTableRowIndex(rowNumber++);
                    found = Convert.ToString(dataTable.GetValue(searchByColumn, dataTableRowIndex))
                        .Equals(textToFind, StringComparison
                            .InvariantCultureIgnoreCase);
                } while (!found && rowNumber < rowCount);

                if (!found)
                {
                    // Restarts from the top for the prefix pass; after a failed first pass
                    // rowNumber equals rowCount.
                    rowNumber = 0;

                    do
                    {
                        int dataTableRowIndex = grid.GetDataTableRowIndex(rowNumber++);
                        found = Convert.ToString(dataTable.GetValue(searchByColumn, dataTableRowIndex)).StartsWith(textToFind
                            , StringComparison.InvariantCultureIgnoreCase);
                    } while (!found && rowNumber < rowCount);
                }

                if (found)
                    return rowNumber - 1;
                return -1;
            }
            finally
            {
                // Released in finally so the COM wrappers are freed on every return path,
                // including the early -1.
                Memory.ReleaseComObject(gridRows);
                Memory.ReleaseComObject(dataTable);
            }
        }

        /// <summary>
        /// Runs after every key press in findTbx, so the selection follows the text as it is typed.
        /// A column chosen by sorting takes precedence; the FndColUID column is used only while
        /// SortColUID is empty.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!FormExists(FormUID))
                    return;
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "findTbx")
                {
                    Items items = form.Items;
                    Grid grid = (Grid) items.Item("grid").Specific;
                    GridColumns gridColumns = grid.Columns;
                    GridColumn column = gridColumns.Item("RowsHeader");
                    EditText textBox = (EditText) items.Item("findTbx").Specific;

                    try
                    {
                        var sortedColumn = GetSortedColumnName(form);
                        var findColumnName = GetFindColumnName(form);
                        int rowIndex =
                            GetFirstFindIndex(grid, textBox.Value, String.IsNullOrEmpty(sortedColumn) ? findColumnName : sortedColumn);

                        try
                        {
                            // Clicking the RowsHeader cell selects that row. A failed click is
                            // ignored so typing is not interrupted.
                            if (rowIndex >= 0)
                                column.Click(rowIndex);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    finally
                    {
                        // Every COM object taken above is released here, whether or not the search
                        // succeeded.
                        Memory.ReleaseComObject(column);
                        Memory.ReleaseComObject(gridColumns);
                        Memory.ReleaseComObject(grid);
                        Memory.ReleaseComObject(textBox);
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
        /// selectBtn confirms the current selection, or puts a translated error on the status bar
        /// when nothing is selected. Failures are shown on the status bar rather than rethrown.
        /// cancelBtn closes the form without writing anything to DataSelectorHolder.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!FormExists(FormUID))
                    return;
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        List<int> rowNumbers = GetSelectedRowNumbers(form);
                        if (rowNumbers.Count > 0)
                            PassEvent(form, rowNumbers);
                        else
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translations.Translation.GetTranslatedMessage(
                                    "DORBEFEN_DataSelectorEventNoRowSelected"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            $"{Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {e.Message}",
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                if (itemEvent.ItemUID == "cancelBtn")
                {
                    form.Visible = false;
                    form.Close();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Scans the application's open forms for this UID, so events arriving for a form that is
        /// already gone are ignored.
        /// </summary>
        private bool FormExists(string FormUid)
        {
            foreach (object sboForm in ConnectionHolder.Application.Forms)
            {
                if (sboForm is Form form && form.UniqueID == FormUid)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Turns a click on any ordinary cell into a click on the RowsHeader cell of the same row,
        /// so the whole row gets selected. Excluding RowsHeader clicks keeps the forwarded click
        /// from being forwarded again. Inner events and negative rows are skipped.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.EventType == BoEventTypes.et_CLICK 
                    && !itemEvent.InnerEvent 
                    && !itemEvent.BeforeAction 
                    &&itemEvent.ColUID != "RowsHeader"
                    &&itemEvent.Row>=0 && itemEvent.ItemUID=="grid")
                {
                    Form form=itemEvent.CurrentForm;
                    ((Grid) form.Items.Item("grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels a row-header click on a row that is not a leaf, such as a group row in a
        /// collapsed grid. Only leaf rows can therefore become selected and returned.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0 &&
                    itemEvent.ColUID == "RowsHeader")
                {
                    Grid grid = (Grid) ConnectionHolder.Application.Forms.Item(FormUID).Items
                        .Item(itemEvent.ItemUID).Specific;
                    if (!grid.Rows.IsLeaf(itemEvent.Row))
                    {
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike Enter and selectBtn, a double-click confirms immediately from the clicked row,
        /// and its storing and closing steps match PassEvent.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        // A double-click picks exactly the row clicked, replacing any earlier
                        // multi-selection. itemEvent.Row is mapped through GetDataTableRowIndex
                        // as the other selection paths do.
                        List<int> rowNumbers = new List<int>()
                            {((Grid) form.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row)};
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
                        else
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translations.Translation.GetTranslatedMessage(
                                    "DORBEFEN_DataSelectorEventNoRowSelected"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            $"{Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {e.Message}",
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Empties the form's dataTable as the form closes, so its rows are not kept with the
        /// closed form.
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
        /// Enter (character 13) pressed anywhere on the form confirms the selection, with the same
        /// no-selection message and error handling as selectBtn.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CharPressed == 13) //Enter
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        List<int> rowNumbers = GetSelectedRowNumbers(form);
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
                        else
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translations.Translation.GetTranslatedMessage(
                                    "DORBEFEN_DataSelectorEventNoRowSelected"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            $"{Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {e.Message}",
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Remembers the sorted column in SortColUID so later findTbx searches use the column the
        /// user sorted by. The base handler is called in finally, so it still runs if the
        /// assignment throws.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                DataSource dataSources = itemEvent.CurrentForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource userDataSource = userDataSources.Item("SortColUID");
                try
                {
                    userDataSource.Value=itemEvent.ColUID;
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSource, userDataSources, dataSources);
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
            // This handler serves only forms of type DORBEFEN_DataSelector.
            bool handled = itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
            return handled;
        }

        /// <summary>
        /// Reads the selected grid rows in the order they were selected and converts each to its
        /// data table index, because the visual order changes with sorting. Distinct drops repeated
        /// indexes and keeps the first occurrence, so the picks [4, 2, 4] yield [4, 2].
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            List<int> rowIndexes = new List<int>();
            Grid grid=((Grid)form.Items.Item("grid").Specific);
            
            for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
            {
                rowIndexes.Add(grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
            }
            return rowIndexes.Distinct().ToList();
        }

        /// <summary>
        /// Column searched by findTbx while no sort has been recorded in SortColUID.
        /// </summary>
        private string GetFindColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }


        /// <summary>
        /// Holds the UID written by OnGridSortAfter, or an empty value before any sort.
        /// </summary>
        private string GetSortedColumnName(Form form)
        {
            return form.DataSources.UserDataSources.Item("SortColUID").Value;
        }
    }
}
