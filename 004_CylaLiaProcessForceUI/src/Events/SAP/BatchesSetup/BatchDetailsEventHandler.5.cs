/*
 * Handles SAP Business One item events for form type "41" and keeps an item code and a row number
 * as state shared across events. Loading the form runs the form updater, reads the item code from
 * the upper selected row, writes it to a data source, and adds a revision choose-from-list to
 * matrix "3". Activation fills the item code only if none is held yet. Clicks on matrix "35"
 * switch the item code, and clicks on matrix "3" record the current row. Revision lookups are
 * filtered by the selected item code, and the chosen revision is written into the clicked row.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    using PostSharp.Patterns.Diagnostics;
    
    
    [LogExceptions()]
	[LogTrace()]
	[LogDebug()]
	[EnableEvent("41")]
    class BatchDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts the held row at the first matrix row, so a value exists before any row of matrix
        /// "3" is clicked.
        /// </summary>
        public BatchDetailsEventHandler()
        {
            _CurrRow = 1;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Activation reads row 1 only when no item code is held, so a code set at load or
                // by a click is not overwritten when the form regains focus.
                if (_CurrItemCode == null || _CurrItemCode == "")
                {
                    _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);

                    if (_CurrItemCode == null)
                        throw new Exception("GetItemCode method returns null.");
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace, so the wrapper adds no
                // handling; the same holds for the other handlers.
                throw;
            }
        }


        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Row > 0 limits this to clicks on data rows of the item matrix, not its header.
                if (itemEvent.ItemUID == "35" && itemEvent.Row > 0)
                {

                    string itemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);
                    // A null lookup keeps the item code already held, but the row resets to 1
                    // either way.
                    if (itemCode != null)
                    {
                        _CurrItemCode = itemCode;
                        BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    }
                    _CurrRow = 1;
                }
                else if (itemEvent.ItemUID == "3" && itemEvent.Row > 0)
                {

                    Items items = itemEvent.CurrentForm.Items;
                    Item formItem = items.Item("3");
                    var matrix = formItem.Specific as Matrix;
                    // A click past the last row, such as row 5 in a 4-row matrix, leaves the held
                    // row unchanged.
                    if (itemEvent.Row <= matrix.RowCount)
                    {
                        _CurrRow = itemEvent.Row;
                    }
                    // The COM references are released in the reverse order they were obtained.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(matrix);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(formItem);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(items);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Defaults are applied only when the cell value actually changed, not on every
                // validation of column "2".
                if (itemEvent.ItemChanged)
                {
                    if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
                    {
                        BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
                    }
                }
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
                SetBubbleEvent(true);
                // A failed form update shows a status-bar message but does not stop the load, so
                // the item code and revision list are still set up.
                try
                {
                    new BatchesSetupFormUpdater().UpdateForm(itemEvent.CurrentForm, "41");
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", exc.Message);
                }

                // The item code comes from the upper selected row of the form.
                _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);
                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
            }
			catch (Exception ex)
			{
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent pCFLEvent = itemEvent.CFL_Event;
                // The revision list is narrowed to the selected item before it opens, so only that
                // item's revisions are offered.
                if (pCFLEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    Form form = itemEvent.CurrentForm;
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, pCFLEvent.ChooseFromListUID, GetSelectedItemCode(form));
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent pCFLEvent = itemEvent.CFL_Event;
                // A cancelled or empty selection is skipped, and only the first selected object,
                // at index 0, is used.
                if (pCFLEvent != null && pCFLEvent.SelectedObjects != null && pCFLEvent.SelectedObjects.Rows.Count > 0)
                {
                    if (pCFLEvent.ChooseFromListUID == "CFL_RevisionCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        // The code and description go into the "U_Revision" and "U_RevisionDesc"
                        // columns of the row that raised the event.
                        ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row, pCFLEvent.SelectedObjects.GetValue("U_Code", 0), pCFLEvent.SelectedObjects.GetValue("U_Description", 0), true);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only form type "41" is handled, and every other form's events pass by this class.
            return itemEvent.FormTypeEx == "41";
        }

        /// <summary>
        /// Returns the item code of the first selected row of matrix "35", read from the "SBDR"
        /// data source, or the held item code when no row is selected.
        /// </summary>
        private string GetSelectedItemCode(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("35");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSources = form.DataSources;
            DBDataSources dbDataSources = dataSources.DBDataSources;
            DBDataSource dbDataSource = dbDataSources.Item("SBDR");

            try
            {
                int selectedRowItemCode = matrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                // GetNextSelectedRow returns a 1-based matrix row, while the data source is
                // 0-based, hence the minus one; with no selection it returns -1 and the held item code is used.
                if (selectedRowItemCode < 1)
                    return _CurrItemCode;
                return dbDataSource.GetValue("ItemCode", selectedRowItemCode -1);
            }
            finally
            {
                // The finally block releases every COM reference, whichever of the two returns is
                // taken.
                Memory.ReleaseComObject(dbDataSource, dbDataSources, dataSources, matrix, item, items);
            }
        }
    }
}
