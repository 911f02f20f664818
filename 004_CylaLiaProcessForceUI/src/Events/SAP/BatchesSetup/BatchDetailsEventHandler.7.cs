/*
 * Tracks the current item code and batch row for form type "41" and keeps the form's item-code
 * data source in step as the user moves between rows. Form load applies the form updater, reads
 * the item code from the upper selected row, and adds a revision choose-from-list to column
 * "U_Revision" of matrix "3". Activation fills the item code only when none is remembered, and a
 * click on matrix "35" replaces it. The fields _CurrItemCode and _CurrRow carry this state between
 * events. The revision list is filtered by the selected item code before it opens, and the chosen
 * revision is written back into the batch row afterwards.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Reflection;
using Application = System.Windows.Forms.Application;
using ChooseFromListEvent = SAPbouiCOM.ChooseFromListEvent;
using DataTable = System.Data.DataTable;
using Form = SAPbouiCOM.Form;
using Item = SAPbouiCOM.Item;
using Matrix = SAPbouiCOM.Matrix;
using StaticText = SAPbouiCOM.StaticText;
using ThreadState = System.Threading.ThreadState;


namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    [EnableEvent("41")]
    class BatchDetailsEventHandler : ApplicationItemEvent
    {
        public BatchDetailsEventHandler()
        {
            // Row 1 is the starting current row of matrix "3", so a row is in place before the
            // user clicks one.
            _CurrRow = 1;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This runs only when no item code is remembered yet, so activating the form again
                // keeps the code chosen by an earlier click or load.
                if (_CurrItemCode == null || _CurrItemCode == "")
                {
                    _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);

                    // A null code from row 1 raises an exception, which the catch block rethrows
                    // to the caller.
                    if (_CurrItemCode == null) throw new Exception("GetItemCode method returns null.");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only clicks on rows numbered above zero in matrix "35" change the item, so
                // clicks with a row of zero or less are ignored.
                if (itemEvent.ItemUID == "35" && itemEvent.Row > 0)
                {
                    string code = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);

                    if (code != null)
                    {
                        _CurrItemCode = code;
                        BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    }
                    // Choosing another item resets the current batch row to 1, because the
                    // previous row index belongs to the old item's batches.
                    _CurrRow = 1;
                }
                else if (itemEvent.ItemUID == "3" && itemEvent.Row > 0)
                {
                    Items items = itemEvent.CurrentForm.Items;
                    Item item = items.Item("3");
                    Matrix BatchesMatrix = item.Specific as Matrix;
                    // A clicked row past the end is ignored: with 4 rows, clicking row 5 leaves
                    // _CurrRow unchanged.
                    if (itemEvent.Row <= BatchesMatrix.RowCount) _CurrRow = itemEvent.Row;
                    // The COM wrappers are released in the reverse order from which they were
                    // obtained.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(BatchesMatrix);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(items);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Column "2" of matrix "3" gets default statuses only when its value actually
                // changed, so leaving a cell untouched does not reset that row.
                if (itemEvent.ItemChanged)
                {
                    if (itemEvent.ItemUID == "3")
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "2":
                                BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
                                break;
                        }
                    }
                }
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
                SetBubbleEvent(true);

                // A failing form updater shows a status-bar message instead of aborting the load,
                // so the item code, font size and revision list are still set up.
                try
                {
                    new BatchesSetupFormUpdater().UpdateForm(itemEvent.CurrentForm, "41");
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", e.Message);
                }

                // The item code comes from the upper selected row of the form rather than from a
                // fixed row.
                _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);

                BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);
                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    var form = itemEvent.CurrentForm;
                    // Before the revision list opens, its conditions are set from the item
                    // selected in matrix "35", so the list follows the current item.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, GetSelectedItemCode(form));
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // A cancelled list, or one that returns no rows, skips the fill entirely.
                if (oCFLEvento != null && oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
                {
                    switch (oCFLEvento.ChooseFromListUID)
                    {
                        case "CFL_RevisionCode":
                            var form = itemEvent.CurrentForm;
                            // Only the first selected object is used: its "U_Code" and
                            // "U_Description" go into columns "U_Revision" and "U_RevisionDesc" of
                            // the row that raised the event.
                            ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row, oCFLEvento.SelectedObjects.GetValue("U_Code", 0), (oCFLEvento.SelectedObjects.GetValue("U_Description",0)), true);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the item code of the selected row in matrix "35", read from data source "SBDR",
        /// and falls back to _CurrItemCode when no row is selected.
        /// </summary>
        private string GetSelectedItemCode(Form form)
        {

            Items items = form.Items;
            Item item = items.Item("35");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSource = form.DataSources;
            DBDataSources dbDataSources = dataSource.DBDataSources;
            DBDataSource DBSource = dbDataSources.Item("SBDR");
            try
            {
                var selectedRow = matrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                // GetNextSelectedRow gives a 1-based matrix row while the data source offset is
                // 0-based, so row 1 reads offset 0. If no row is selected the call returns -1,
                // and the remembered item code is used instead.
                if (selectedRow < 1) return _CurrItemCode;
                return DBSource.GetValue("ItemCode", selectedRow - 1);
            }
            finally
            {
                // The finally block releases every COM object this method obtained, on both the
                // return and the exception path.
                Memory.ReleaseComObject(DBSource, dbDataSources, dataSource, matrix, item, items);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                
                // Only events whose form type is "41" are handled, which matches the form type
                // given in the class attribute.
                return itemEvent.FormTypeEx == "41";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
