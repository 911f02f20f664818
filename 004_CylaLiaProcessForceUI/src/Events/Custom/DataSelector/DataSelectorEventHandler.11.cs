/*
 * Drives the data selector form, where the user picks grid rows and the choice is handed back as
 * values. Rows can be chosen with the select button, the Enter key or a double-click on a grid
 * row. Visual grid rows are mapped to data table row indices. These indices go through
 * DataSelectorForm.SetValues, and the resulting DataSelectorForm.Values is stored either on the
 * form's entry in DataSelectorHolder.Representations, keyed by form UniqueID, or on
 * DataSelectorHolder.Values. The form is then hidden and closed. Typing in the find box selects
 * the first row whose value in a configured column matches the typed text exactly, or else starts
 * with it.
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

    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;

    /// <summary>
    /// The form type string given to EnableEvent is the same one HandleEvent compares against, so
    /// the handler reacts only to selector forms.
    /// </summary>
    [LogException]
    [LogTrace]
    [EnableEvent("DORBEFEN_DataSelector")]
    internal class DataSelectorEventHandler : ApplicationItemEvent
    {
        public DataSelectorEventHandler()
        {
            this.selectedRows = new List<int>();
        }

        /// <summary>
        /// Stores the chosen rows for the form and closes it. SetValues must run before Values is
        /// read, because Values is copied from DataSelectorForm right after the call. The
        /// rowNumbers are data table indices as produced by GetSelectedRowNumbers. When the form's
        /// UniqueID has no registered representation, the result goes to the shared
        /// DataSelectorHolder.Values instead.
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
            catch (Exception ex)
            {
                // The bare throw rethrows the exception unchanged to the caller; every handler
                // below uses the same pattern.
                var tmp = ex;
                throw;
            }
        }

        /// <summary>
        /// Returns the visual grid row of the first match, or -1 if nothing matches. A first pass
        /// looks for a case-insensitive exact match; only if none is found does a second pass look
        /// for a case-insensitive prefix match. For example, with column values "ab", "abc", "x",
        /// the text "abc" returns 1, while "a" has no exact match and returns 0 from the prefix
        /// pass. An empty search text prefix-matches the first row that maps to a data table row.
        /// </summary>
        private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
        {
            var rows = grid.Rows;
            var dataTable = grid.DataTable;

            try
            {
                bool equal = false;
                int cnt = rows.Count;
                int i = 0;
                // The do-while loops below always run once, so an empty grid must be handled
                // before them.
                if (cnt == 0)
                {
                    return -1;
                }

                do
                {
                    // Visual rows that map to a negative data table index are treated as
                    // non-matching and skipped.
                    int ind = grid.GetDataTableRowIndex(i++);
                    equal = ind >= 0 && Convert.ToString(dataTable.GetValue(searchByColumn, ind)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
                }
                while (!equal && i < cnt);

                if (!equal)
                {
                    i = 0;
                    do
                    {
                        int ind = grid.GetDataTableRowIndex(i++);
                        equal = ind >= 0 && Convert.ToString(dataTable.GetValue(searchByColumn, ind)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase);
                    }
                    while (!equal && i < cnt);
                }

                // i is post-incremented in the loops, so the matching row is i - 1.
                return equal ? i - 1 : -1;
            }
            finally
            {
                // The Rows and DataTable wrappers taken from the grid are released whether or not
                // the search throws.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
            }
        }

        /// <summary>
        /// On every key released in the find box, searches again with the box's current value. A
        /// hit is selected by clicking the row header at that visual row. Nothing happens for keys
        /// pressed in other items.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm; 
            Items mainFrmItms;
            Grid grid;
            GridColumns col;
            GridColumn idCol;
           
            EditText findBox;
            string colForRows;
            int rowNum;
            
            try
            {
                if (FormExists(FormUID))
                {
                    frm = itemEvent.CurrentForm;
                    if (itemEvent.ItemUID == "findTbx")
                    {
                         mainFrmItms = frm.Items;
                          grid = mainFrmItms.Item("grid").Specific;
                          col = grid.Columns;
                          idCol = col.Item("RowsHeader");
                          findBox = mainFrmItms.Item("findTbx").Specific;
                        try
                        {
                            // The column to search in is not fixed; it is read from the form's
                            // FndColUID user data source.
                            colForRows = GetFindColumnName(frm);
                            
                          
                            rowNum = GetFirstFindIndex(grid, findBox.Value, colForRows);
                            try
                            {
                                if (rowNum >= 0)
                                {
                                    // Failures of the programmatic header click are swallowed so
                                    // that typing in the find box is never interrupted.
                                    idCol.Click(rowNum);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        finally
                        {
                            // These COM wrappers are released even if the search throws; the form
                            // object itself is not released here.
                            Memory.ReleaseComObject(idCol);
                            Memory.ReleaseComObject(col);
                            Memory.ReleaseComObject(grid);
                            Memory.ReleaseComObject(findBox);
                            Memory.ReleaseComObject(mainFrmItms);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var tmp = ex;
                throw;
            }
        }
       
        /// <summary>
        /// Handles the select and cancel buttons, but only while the form is still open. With no
        /// row selected, the select button shows a status bar error and leaves the form open.
        /// Selection errors are shown on the status bar instead of being thrown. Cancel closes the
        /// form without storing any values.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form; List<int> rowNums;
            try
            {
                if (FormExists(FormUID))
                { 
                    form = itemEvent.CurrentForm;


                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        rowNums = GetSelectedRowNumbers(form);
                        if (rowNums.Count > 0)
                        {
                            PassEvent(form, rowNums);
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }

                if (itemEvent.ItemUID == "cancelBtn")
                {
                    form.Visible = false;
                    form.Close();
                }
                }
            }
            catch (Exception ex)
            {
                var tmp = ex;
                throw;
            }
        }

        /// <summary>
        /// Turns a click on any grid cell into a click on that row's header, so clicking anywhere
        /// in a row selects the whole row. The ColUID check excludes header clicks, which stops the
        /// forwarded header click from re-entering this branch.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            try
            {
                if (itemEvent.EventType == BoEventTypes.et_CLICK && !itemEvent.InnerEvent && !itemEvent.BeforeAction && itemEvent.ColUID != "RowsHeader" && itemEvent.Row >= 0 && itemEvent.ItemUID == "grid")
                {
                    form = itemEvent.CurrentForm;
                    ((Grid)form.Items.Item("grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row);
                }

            }
            catch (Exception ex)
            {
                var tmp = ex;
                throw;
            }
        }
        /// <summary>
        /// Walks all forms open in the application and returns true on the first one whose UniqueID
        /// matches.
        /// </summary>
        private bool FormExists(String FormUid)
        {
            var forms = ConnectionHolder.Application.Forms.GetEnumerator();
            while (forms.MoveNext())
            {
                var form = forms.Current as Form;
                if (form != null &&form.UniqueID == FormUid)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Cancels row header clicks on grid rows that are not leaves, so only leaf rows can become
        /// selected.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0 && itemEvent.ColUID == "RowsHeader")
                {
                    Grid grid = ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific;
                    if (grid.Rows.IsLeaf(itemEvent.Row) == false)
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                var tmp = ex;
                throw;
            }
        }

        /// <summary>
        /// A double-click on a grid row selects just that row and closes the form at once, using
        /// the same store-and-close steps as PassEvent.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form; List<int> rowNums;
            try
            {
                if (itemEvent.ItemUID == "grid" && itemEvent.Row >= 0)
                {
                    try
                    {
                        form = itemEvent.CurrentForm;
                        // Row comes from the event as a visual row and is mapped through
                        // GetDataTableRowIndex, like the button and Enter paths.
                        Grid grid = form.Items.Item("grid").Specific;
                        int ind = grid.GetDataTableRowIndex(itemEvent.Row);
                        Memory.ReleaseComObject(grid);
                        // A row with no data table index gives an empty list, which falls through
                        // to the no-row-selected message below.
                        rowNums = ind >= 0 ? new List<int> { ind } : new List<int>();
                        if (rowNums.Count > 0)
                        {
                            if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                            {
                                DataSelectorForm.SetValues(rowNums);
                                DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                            }
                            else
                            {
                                DataSelectorForm.SetValues(rowNums); DataSelectorHolder.Values = DataSelectorForm.Values;
                            }
                            form.Visible = false;
                            form.Close();
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception ex)
            {
                var tmp = ex;
                throw;
            }
        }

        /// <summary>
        /// Clears the form's dataTable before the form closes. In the selection paths, SetValues
        /// has already run before Close is called.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
            }
            catch (Exception ex)
            {
                var tmp = ex;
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
                var tmp = ex;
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
                var tmp = ex;
                throw;
            }
        }

        /// <summary>
        /// Enter, character code 13, acts like the select button. The selected rows are stored and
        /// the form closes, or a status bar error appears if none are selected.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            List<int> rowNums;
            try
            {
                if (itemEvent.CharPressed == 13)
                {
                    form = itemEvent.CurrentForm;
                    try
                    {
                        rowNums= GetSelectedRowNumbers(form);
                        if (rowNums.Count > 0)
                        {
                            if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                            {
                                DataSelectorForm.SetValues(rowNums);
                                DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                            }
                            else
                            {
                                DataSelectorForm.SetValues(rowNums); DataSelectorHolder.Values = DataSelectorForm.Values;
                            }

                            form.Visible = false;
                            form.Close();
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception ex)
            {
                var tmp = ex;
                throw;
            }
        }

        /// <summary>
        /// Limits this handler to events from forms of the data selector type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
            }
            catch (Exception ex)
            {
                var tmp = ex;
                throw;
            }
        }

        /// <summary>
        /// Maps the selected visual rows, in the order the user selected them, to data table
        /// indices. Distinct keeps the first occurrence of each index. For example, selecting
        /// visual rows 4 then 2 that map to 7 and 3 gives [7, 3].
        /// </summary>
        private List<int> GetSelectedRowNumbers(Form form)
        {
            var result = new List<int>();


            Grid grid = form.Items.Item("grid").Specific;

            var rows = grid.Rows;
            var selectedRows = rows.SelectedRows;
            for (int i = 0; i < selectedRows.Count; i++)
            {
                result.Add(grid.GetDataTableRowIndex(selectedRows.Item(i, BoOrderType.ot_SelectionOrder)));
              
            }

          
                Memory.ReleaseComObject(selectedRows);
                Memory.ReleaseComObject(rows);
                return result.Distinct().ToList();
        }

        /// <summary>
        /// Returns the UID of the column that the find box searches, as held in the FndColUID user
        /// data source.
        /// </summary>
        private string GetFindColumnName(Form form)
        {
           
                return form.DataSources.UserDataSources.Item("FndColUID").Value;
        }
    }
}
