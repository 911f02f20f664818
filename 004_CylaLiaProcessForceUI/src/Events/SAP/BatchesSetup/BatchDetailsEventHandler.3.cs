/*
 * Handles UI events for SAP Business One form type "41" and keeps the item code that matrix "35"
 * currently points at. Load, activation and clicks on matrix "35" refresh that code and copy it
 * into the form's data source through BatchesSetupHelper. Clicks on matrix "3" record the current
 * row. Choose-from-list events for revision codes use the tracked or selected item code to filter
 * the revision list, then write the chosen revision into matrix "3".
 */
using System;
using System.Runtime.InteropServices;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Dispatchers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    [EnableEvent("41")]
    internal class BatchDetailsEventHandler : ApplicationItemEvent
    {
        public BatchDetailsEventHandler()
            : base()
        {
            // Starts at 1, the same value the handler resets to whenever a row of matrix "35" is
            // clicked.
            this._CurrRow = 1;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only fills the item code when none is tracked yet, so later activations keep
                // whatever a click or load has already chosen; it reads row 1.
                if (this._CurrItemCode == null || this._CurrItemCode == "")
                {
                    this._CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                    // The data source is written before the null check, so a null code still
                    // reaches SetItemCodeDs before the exception is thrown.
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    if (this._CurrItemCode == null)
                        throw new Exception("GetItemCode method returns null.");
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
                // A row greater than zero limits this to clicks on actual rows of matrix "35".
                if (itemEvent.ItemUID == "35" && itemEvent.Row > 0)
                {
                    string newItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);
                    if (newItemCode != null)
                    {
                        this._CurrItemCode = newItemCode;
                        BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    }
                    // The row position is reset even when the clicked row gave no item code and
                    // the previous code was kept.
                    this._CurrRow = 1;
                }
                else if (itemEvent.ItemUID == "3" && itemEvent.Row > 0)
                {
                    SAPbouiCOM.Items items = itemEvent.CurrentForm.Items;
                    SAPbouiCOM.Item item = items.Item("3");
                    SAPbouiCOM.Matrix matrix = item.Specific;
                    // A click on a row past the matrix's row count leaves _CurrRow unchanged; for
                    // example, row 5 in a 3-row matrix is ignored.
                    if (itemEvent.Row <= matrix.RowCount)
                    {
                        this._CurrRow = itemEvent.Row;
                    }
                    // The COM wrappers are released in the reverse order of their acquisition.
                    Marshal.ReleaseComObject(matrix); Marshal.ReleaseComObject(item); Marshal.ReleaseComObject(items);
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
                // Exits when the value did not actually change, so default statuses are not
                // reapplied on a plain focus change.
                if (itemEvent.ItemChanged == false) return;
                if (itemEvent.ItemUID == "3" &&
                    itemEvent.ColUID == "2")
                {
                    // Only an edit in column "2" of matrix "3" sets default batch statuses for the
                    // edited row.
                    BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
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
                this.SetBubbleEvent(true);
                try
                {
                    // A failure in the form updater is shown on the status bar and does not stop
                    // the rest of the load setup.
                    new BatchesSetupFormUpdater().UpdateForm(itemEvent.CurrentForm, "41");
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", e.Message);
                }

                // The starting item code comes from the topmost selected row rather than from row
                // 1.
                this._CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);
                // Attaches a revision lookup to column "U_Revision" of matrix "3"; the
                // choose-from-list handlers below react only to the list UID "CFL_RevisionCode".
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
                IChooseFromListEvent choseFromListEvent = itemEvent.CFL_Event;

                if (choseFromListEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    Form form = itemEvent.CurrentForm;
                    // Filters the revision list to the item selected in matrix "35", or to the
                    // tracked item when no row is selected.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, choseFromListEvent.ChooseFromListUID, GetSelectedItemCode(form));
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
                IChooseFromListEvent choseFromListEvent = itemEvent.CFL_Event;

                // Skips a cancelled or empty choice; when several objects come back, only the
                // first (index 0) is used.
                if (choseFromListEvent != null && choseFromListEvent.SelectedObjects != null && choseFromListEvent.SelectedObjects.Rows.Count > 0)
                {
                    if (choseFromListEvent.ChooseFromListUID == "CFL_RevisionCode")
                    {
                        Form form = itemEvent.CurrentForm;

                        // Writes code and description into "U_Revision" and "U_RevisionDesc" of
                        // the row that raised the event.
                        ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row,
                            choseFromListEvent.SelectedObjects.GetValue("U_Code", 0), choseFromListEvent.SelectedObjects.GetValue("U_Description", 0), true);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Events from any other form type are not handled here.
                bool result = itemEvent.FormTypeEx == "41";
                return result;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the ItemCode from data source "SBDR" for the first selected row of matrix "35",
        /// falling back to _CurrItemCode.
        /// </summary>
        private string GetSelectedItemCode(Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("35");
            SAPbouiCOM.Matrix matrix = item.Specific;

            SAPbouiCOM.DataSource dataSources = form.DataSources;
            SAPbouiCOM.DBDataSources dbDataSources = dataSources.DBDataSources;
            SAPbouiCOM.DBDataSource dbDataSource = dbDataSources.Item("SBDR");
            try
            {
                // GetNextSelectedRow returns a 1-based matrix row (or -1 when nothing is
                // selected), while the data source offset is 0-based, so row 1 reads offset 0;
                // with no selection the item last tracked by this handler is used.
                int selectedMatrixRow = matrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                if (selectedMatrixRow < 1) return this._CurrItemCode;
                return dbDataSource.GetValue("ItemCode", selectedMatrixRow - 1);

            }
            finally
            {
                // Runs on both return paths, so all six COM wrappers are released even on the
                // early fallback return.
                Memory.ReleaseComObject(dbDataSource, dbDataSources, dataSources, matrix, item, items);
            }
        }

    }
}
