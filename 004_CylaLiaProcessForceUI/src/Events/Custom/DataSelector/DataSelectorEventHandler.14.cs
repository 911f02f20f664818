/*
 * Handles item events for forms of type "DORBEFEN_DataSelector", which show a grid named "grid", a
 * find box "findTbx" and the buttons "selectBtn" and "cancelBtn". The Select button, the Enter key
 * and a double-click on a row all lead to the same result. The chosen rows are mapped to DataTable
 * row indices and passed to DataSelectorForm.SetValues. The resulting Values are stored on the
 * form's entry in DataSelectorHolder.Representations, or on DataSelectorHolder.Values if the form
 * has no entry, and then the form is hidden and closed. Typing in the find box selects the first
 * matching row in the column saved in the "SortColUID" user data source, or in "FndColUID" if
 * nothing has been sorted. Clicks on data cells are turned into row-header clicks, so whole rows
 * get selected.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Tools = CylaLia.Core.DI.Tools;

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
      /// Expects rowNumbers already mapped to DataTable row indices, as GetSelectedRowNumbers
      /// returns them. The form's UniqueID decides where the values go: its own entry in
      /// Representations if it has one, otherwise the shared DataSelectorHolder.Values. The
      /// Enter-key and double-click handlers repeat this same logic inline.
      /// </summary>
      public static void PassEvent(global::SAPbouiCOM.Form frm, List<int> rowNumbers)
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

            // The form is hidden before Close, so it disappears even while the close is still
            // being processed.
            frm.Visible = false;
            frm.Close();
         }
         catch (Exception ex)
         {
            throw;
         }
      }

      /// <summary>
      /// Returns a visual grid row index, not a DataTable index, and -1 for an empty grid or no
      /// match. GetDataTableRowIndex is used only to read each row's value. A first pass looks for
      /// an exact match, ignoring case. A second pass looks for a prefix match. For example, with
      /// rows "Apple" and "App" and the text "app", the first pass returns 1, although a prefix
      /// search alone would have returned 0.
      /// </summary>
      private int GetFirstFindIndex(Grid grid, string textToFind, string searchByColumn)
      {
         GridRows rows = grid.Rows;
         DataTable dataTable = grid.DataTable;
         try
         {
            bool found;
            int rowCount = rows.Count;
            int index = 0;
            if (rowCount == 0)
               return -1;
            while (true)
            {
               int currentIndex = index;
               int dataTableRowIndex = grid.GetDataTableRowIndex(currentIndex);
               // The index moves forward before the row is tested, so on a match it points one
               // past that row, which is why the returns subtract 1.
               index = currentIndex + 1;
               found = Convert.ToString(dataTable.GetValue(searchByColumn, dataTableRowIndex)).Equals(textToFind, StringComparison.InvariantCultureIgnoreCase);
               if (!found && index < rowCount)
                  continue;
               break;
            }

            if (found)
               return index - 1;
            // With an empty search text, every value passes StartsWith, so this pass returns row 0
            // unless the first pass already matched a row whose value is empty.
            index = 0;
            while (true)
            {
               int currentIndex = index;
               int dataTableRowIndex = grid.GetDataTableRowIndex(currentIndex);
               index = currentIndex + 1;
               if (Convert.ToString(dataTable.GetValue(searchByColumn, dataTableRowIndex)).StartsWith(textToFind, StringComparison.InvariantCultureIgnoreCase))
                  break;
               if (index >= rowCount)
                  return -1;
            }

            return index - 1;
         }
         finally
         {
            // The finally block releases the COM wrappers on every exit path, including the early
            // -1 returns.
            Tools.Memory.ReleaseComObject(rows);
            Tools.Memory.ReleaseComObject(dataTable);
         }
      }

      /// <summary>
      /// Runs for key presses in the find box only. The search column is the last sorted column if
      /// one has been recorded, otherwise the configured find column.
      /// </summary>
      public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
      {
         try
         {
            if (!FormExists(FormUID))
               return;
            global::SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (!(itemEvent.ItemUID == "findTbx"))
               return;
            Items items = form.Items;
            Grid grid = items.Item("grid").Specific;
            GridColumns columns = grid.Columns;
            GridColumn gridColumn = columns.Item("RowsHeader");
            EditText findTextBox = items.Item("findTbx").Specific;
            try
            {
               string sortedColumnName = GetSortedColumnName(form);
               string findColumnName = GetFindColumnName(form);
               int firstFindIndex = GetFirstFindIndex(grid, findTextBox.Value, string.IsNullOrEmpty(sortedColumnName) ? findColumnName : sortedColumnName);
               try
               {
                  if (firstFindIndex < 0)
                     return;
                  // Clicking the RowsHeader cell of the matched row selects it, the same way a
                  // user's header click would. Any exception from the click is swallowed, so a
                  // failed selection does not interrupt typing.
                  gridColumn.Click(firstFindIndex);
               }
               catch (Exception ex)
               {
               }
            }
            finally
            {
               // Releases the COM objects in reverse order of creation, innermost first.
               Tools.Memory.ReleaseComObject(gridColumn);
               Tools.Memory.ReleaseComObject(columns);
               Tools.Memory.ReleaseComObject(grid);
               Tools.Memory.ReleaseComObject(findTextBox);
               Tools.Memory.ReleaseComObject(items);
            }
         }
         catch (Exception ex)
         {
            throw;
         }
      }

      /// <summary>
      /// Select gathers the current selection, and an empty selection only shows an error on the
      /// status bar. Cancel closes the form without storing any values. Errors during selection are
      /// shown on the status bar instead of being thrown.
      /// </summary>
      public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
      {
         try
         {
            if (!FormExists(FormUID))
               return;
            global::SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (!(itemEvent.ItemUID == "selectBtn"))
            {
               if (!(itemEvent.ItemUID == "cancelBtn"))
                  return;
               form.Visible = false;
               form.Close();
            }
            else
            {
               try
               {
                  var selectedRowNumbers = GetSelectedRowNumbers(form);
                  if (selectedRowNumbers.Count > 0)
                  {
                     PassEvent(form, selectedRowNumbers);
                  }
                  else
                  {
                     ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                  }
               }
               catch (Exception ex)
               {
                  ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
               }
            }
         }
         catch (Exception ex)
         {
            throw;
         }
      }

      public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
      {
         try
         {
            // Reacts only to a user's own click on a data cell in a real row. Row -1 is the column
            // header, and clicks already on RowsHeader are left to the grid. The handler re-clicks
            // the row header of the same row, so clicking any cell selects the whole row.
            if (itemEvent.EventType == BoEventTypes.et_CLICK && !itemEvent.InnerEvent && !itemEvent.BeforeAction && (itemEvent.ColUID != "RowsHeader" && itemEvent.Row >= 0) && itemEvent.ItemUID == "grid")
            {
               ((Grid)itemEvent.CurrentForm.Items.Item("grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row);
            }
         }
         catch (Exception ex)
         {
            throw;
         }
      }

      /// <summary>
      /// Walks the application's open forms and compares their UniqueID values. The event handlers
      /// use it to ignore events for forms that are no longer open.
      /// </summary>
      private bool FormExists(string FormUid)
      {
         foreach (var item in ConnectionHolder.Application.Forms)
         {
            if (item is SAPbouiCOM.Form)
            {
               if (FormUid == (item as SAPbouiCOM.Form).UniqueID)
                  return true;
            }
         }

         return false;
      }

      public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
      {
         try
         {
            // A row-header click goes ahead only on leaf rows. For a row that is not a leaf,
            // SetBubbleEvent(false) cancels the click, so that row never becomes part of the
            // selection.
            if (!(itemEvent.ItemUID == "grid") || itemEvent.Row < 0 || !(itemEvent.ColUID == "RowsHeader") || ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific.Rows.IsLeaf(itemEvent.Row))
               return;
            SetBubbleEvent(false);
         }
         catch (Exception ex)
         {
            throw;
         }
      }

      public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
      {
         try
         {
            // A double-click on any row from 0 up selects that single row, whatever the current
            // selection is, and closes the form.
            if (!(itemEvent.ItemUID == "grid") || itemEvent.Row < 0)
               return;
            try
            {
               global::SAPbouiCOM.Form form = itemEvent.CurrentForm;
               // The row from the event is mapped to its DataTable row, like the button and Enter
               // paths. The list always holds one item, so the else branch is never reached.
               List<int> rowNumbers = new List<int>()
                {
                  ((Grid)form.Items.Item("grid").Specific).GetDataTableRowIndex(itemEvent.Row)
                };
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
                  ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            catch (Exception ex)
            {
               ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
         }
         catch (Exception ex)
         {
            throw;
         }
      }

      public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
      {
         try
         {
            // Empties the form's "dataTable" before it closes, which applies to the cancel path as
            // well as to every selection path.
            itemEvent.CurrentForm.DataSources.DataTables.Item("dataTable").Clear();
         }
         catch (Exception ex)
         {
            throw;
         }
      }

      /// <summary>
      /// Left empty, so nothing happens on form load or resize.
      /// </summary>
      public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
      {
      }

      public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
      {
      }

      public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
      {
         try
         {
            // 13 is the carriage-return code, so only the Enter key confirms the current grid
            // selection, whichever item has focus.
            if (itemEvent.CharPressed != 13)
               return;
            global::SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
               var selectedRowNumbers = GetSelectedRowNumbers(form);
               if (selectedRowNumbers.Count > 0)
               {
                  if (DataSelectorHolder.Representations.ContainsKey(FormUID))
                  {
                     DataSelectorForm.SetValues(selectedRowNumbers);
                     DataSelectorHolder.Representations[FormUID].Values = DataSelectorForm.Values;
                  }
                  else
                  {
                     DataSelectorForm.SetValues(selectedRowNumbers);
                     DataSelectorHolder.Values = DataSelectorForm.Values;
                  }
                  form.Visible = false;
                  form.Close();
               }
               else
                  ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventNoRowSelected"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            catch (Exception ex)
            {
               ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorEventRowSelectionException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
         }
         catch (Exception ex)
         {
            throw;
         }
      }

      /// <summary>
      /// Records the sorted column's UID in "SortColUID", and from then on GetSortedColumnName
      /// makes the find box search that column. The base handler is called in the finally block, so
      /// it runs even if the assignment throws.
      /// </summary>
      public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
      {
         try
         {
            DataSources dataSources = itemEvent.CurrentForm.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("SortColUID");
            try
            {
               userDataSource.Value = itemEvent.ColUID;
            }
            finally
            {
               Tools.Memory.ReleaseComObject(userDataSource);
               Tools.Memory.ReleaseComObject(userDataSources);
               Tools.Memory.ReleaseComObject(dataSources);
               base.OnGridSortAfter(FormUID, ref itemEvent);
            }
         }
         catch (Exception ex)
         {
            throw;
         }
      }

      public override bool HandleEvent(ref PItemEvent itemEvent)
      {
         try
         {
            // Limits this handler to forms whose FormTypeEx is "DORBEFEN_DataSelector".
            return itemEvent.FormTypeEx == "DORBEFEN_DataSelector";
         }
         catch (Exception ex)
         {
            throw;
         }
      }

      /// <summary>
      /// Reads the selected rows in selection order and converts each one from a grid row index to
      /// a DataTable row index. Duplicates are removed. With no selection the list is empty, and
      /// callers treat that as "no row selected".
      /// </summary>
      private List<int> GetSelectedRowNumbers(SAPbouiCOM.Form form)
      {
         List<int> rowNumbers = new List<int>();
         Grid grid = form.Items.Item("grid").Specific;
         for (int index = 0; index < grid.Rows.SelectedRows.Count; ++index)
         {
            rowNumbers.Add(grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(index, BoOrderType.ot_SelectionOrder)));
         }

         return rowNumbers.Distinct().ToList();
      }

      /// <summary>
      /// The value of the "FndColUID" user data source is used as the default search column
      /// whenever "SortColUID" is empty.
      /// </summary>
      private string GetFindColumnName(SAPbouiCOM.Form form) => form.DataSources.UserDataSources.Item("FndColUID").Value;

      private string GetSortedColumnName(SAPbouiCOM.Form form) => form.DataSources.UserDataSources.Item("SortColUID").Value;
   }
}
