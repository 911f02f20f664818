/*
 * Tracks which item and batch row the user is working on in form type "41", and adds revision
 * selection to matrix "3". The `_CurrItemCode` and `_CurrRow` fields are state shared across
 * events. Load sets the item code from the selected header row, activation refills it only when it
 * is empty, and clicks on header matrix "35" replace it. Clicks on matrix "3" move `_CurrRow`. The
 * revision choose-from-list is filtered by the header's selected item before it opens, and the
 * chosen code and description are written into the clicked row afterwards.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.BusinessLogic.Data;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Controls.Matrix;
using CylaLia.Core.Options;
using CylaLia.ProcessForce;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Controls.FormEx;
using CylaLia.Core.UI.Controls.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.BusinessLogic.Data.Definitions;
using CylaLia.Core;
using System.Runtime.InteropServices;
using CylaLia.Core.Authority;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Controls;
using CylaLia.ProcessForce.Tools.FormUpdater;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    [EnableEvent("41")]
    class BatchDetailsEventHandler : ApplicationItemEvent
    {
        public BatchDetailsEventHandler()
            : base()
        {
            // Until a row of matrix "3" is clicked, the first row counts as current.
            _CurrRow = 1;
        }

        #region I ApplicationEvent Members        

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The item code is refilled from header row 1 only when none is held, so an item
                // picked earlier by a click survives reactivation.
                if (_CurrItemCode == null || _CurrItemCode == "")
                {
                    _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                    // The data source is written before the null check, so it receives the value
                    // even when the exception below follows.
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);

                    if (_CurrItemCode == null)
                    {
                        throw new Exception("GetItemCode method returns null.");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                #region When Header Changed
                // A click on a header row switches the item code. A null result keeps the previous
                // code, but the row still resets to 1 because the new item's batch rows start
                // over. The return keeps the row-change branch from running for this click.
                if (itemEvent.ItemUID == "35" && itemEvent.Row > 0)
                {
                    string ic = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);

                    if (ic != null)
                    {
                        _CurrItemCode = ic;
                        BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    }
                    _CurrRow = 1;
                    return;
                }
                #endregion

                #region Row Changed
                if (itemEvent.ItemUID == "3" && itemEvent.Row > 0)
                {
                    Items items = itemEvent.CurrentForm.Items;
                    Item item = items.Item("3");
                    Matrix mtx = item.Specific as Matrix;
                    // Clicks past the last row are ignored; for example, row 5 in a four-row
                    // matrix leaves `_CurrRow` unchanged.
                    if (itemEvent.Row <= mtx.RowCount)
                    {

                        _CurrRow = itemEvent.Row;
                    }
                    // The COM wrappers are released in reverse order of acquisition. They are
                    // skipped if an earlier line throws.
                    Marshal.ReleaseComObject(mtx);
                    Marshal.ReleaseComObject(item);
                    Marshal.ReleaseComObject(items);
                }
                #endregion
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only real edits count; leaving a cell unchanged does not reset statuses.
                if (!itemEvent.ItemChanged) return;

                if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
                {
                    // Editing column "2" of a batch row resets that row's statuses to their
                    // defaults.
                    BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
                }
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
                SetBubbleEvent(true);

                try
                {
                    // A failed form update is shown on the status bar instead of aborting the
                    // load, so the item code setup and revision list registration below still run.
                    new BatchesSetupFormUpdater().UpdateForm(itemEvent.CurrentForm, "41");
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", e.Message);
                }

                // The starting item comes from the topmost selected header row, not from row 1 as
                // in activation.
                _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);

                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl_Event = itemEvent.CFL_Event;

                if (cfl_Event.ChooseFromListUID == "CFL_RevisionCode")
                {
                    var form = itemEvent.CurrentForm;
                    // Revisions offered are limited to the item selected in header matrix "35".
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cfl_Event.ChooseFromListUID, GetSelectedItemCode(form));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl_Event = itemEvent.CFL_Event;
                // A selection with no rows, or a missing selection, writes nothing. Only the first
                // selected record's `U_Code` and `U_Description` go into the clicked row.
                if (cfl_Event != null && cfl_Event.SelectedObjects != null && cfl_Event.SelectedObjects.Rows.Count > 0 && cfl_Event.ChooseFromListUID == "CFL_RevisionCode")
                {
                    var form = itemEvent.CurrentForm;
                    ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row, cfl_Event.SelectedObjects.GetValue("U_Code", 0), cfl_Event.SelectedObjects.GetValue("U_Description", 0), true);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Events from any other form type are not handled here.
                return itemEvent.FormTypeEx == "41";
            }
            catch (Exception)
            {

                throw;
            }
        }
        #endregion

        /// <summary>
        /// Returns the item code of the first selected header row. The matrix numbers rows from 1,
        /// while the data source offsets start at 0, so selected row 3 reads offset 2.
        /// </summary>
        private string GetSelectedItemCode(Form form)
        {
            var mItems = form.Items;
            var mItemsItem = mItems.Item("35");
            var mtx = (mItemsItem.Specific as Matrix);

            var ds = form.DataSources;
            var dbDataSources = ds.DBDataSources;
            var dbDataSource = dbDataSources.Item("SBDR");
            try
            {
                int selectedRow = mtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) - 1;
                return dbDataSource.GetValue("ItemCode", selectedRow);
            }
            finally
            {
                // This runs in `finally`, so every COM object fetched above is released even when
                // `GetValue` throws.
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSource, dbDataSources, ds, mtx, mItemsItem, mItems);
            }
        }
    }
}
