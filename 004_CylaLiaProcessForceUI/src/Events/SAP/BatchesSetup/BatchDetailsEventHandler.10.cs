/*
 * Handles item events for form type "41" and keeps two pieces of state across events: the current
 * item code and the current row of matrix "3". On form load, the item code comes from the upper
 * selected row and is passed to SetItemCodeDs. A click on a row of matrix "35" replaces the item
 * code and resets the row. A click on matrix "3" only records the row. Column "2" edits in matrix
 * "3" set default statuses, and the revision choose-from-list is filtered by the selected item
 * before the chosen revision is written back into the row.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Runtime.InteropServices;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    /// <summary>
    /// The attribute and HandleEvent both tie this handler to form type "41".
    /// </summary>
    [EnableEvent("41")]
    [Log]
    internal class BatchDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Set on load, on a row click in matrix "35", or on activation when empty;
        /// GetSelectedItemCode falls back to it when no row is selected.
        /// </summary>
        private string _CurrItemCode;
        /// <summary>
        /// 1-based row in matrix "3", reset to 1 whenever a new row in matrix "35" is clicked.
        /// </summary>
        private int _CurrRow;

        public BatchDetailsEventHandler()
        {
            _CurrRow = 1;
        }

        public override void OnFormActivateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Row 1 is read only when no item code is held yet, so an existing choice survives
                // reactivation.
                if (_CurrItemCode == null || _CurrItemCode == "")
                {
                    _CurrItemCode = Helpers.BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                    // The code is passed on before the null check, so SetItemCodeDs has already
                    // run when the exception is thrown.
                    Helpers.BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    if (_CurrItemCode == null)
                    {
                        throw new Exception("GetItemCode method returns null.");
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Non-positive rows, such as clicks outside the data rows, are ignored.
                if (itemEvent.ItemUID == "35" && itemEvent.Row > 0)
                {
                    var itemCode = Helpers.BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);
                    // A null code keeps the previous item, but the row still resets to 1 below.
                    if (itemCode != null)
                    {
                        _CurrItemCode = itemCode;
                        Helpers.BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    }
                    _CurrRow = 1;
                }
                else if (itemEvent.ItemUID == "3" && itemEvent.Row > 0) // If matrix row selected
                {
                    var items = itemEvent.CurrentForm.Items;
                    var item = items.Item("3");
                    var matrix = item.Specific as Matrix;
                    // Rows beyond RowCount are not recorded; for example, row 5 in a four-row
                    // matrix leaves _CurrRow unchanged.
                    if (itemEvent.Row <= matrix.RowCount)
                    {
                        _CurrRow = itemEvent.Row;
                    }
                    // The COM references are released in reverse order of acquisition.
                    Marshal.ReleaseComObject(matrix);
                    Marshal.ReleaseComObject(item);
                    Marshal.ReleaseComObject(items);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only an actual change of value triggers the column logic.
                if (itemEvent.ItemChanged)
                {
                    if (itemEvent.ItemUID == "3")
                    {
                        var colUId = itemEvent.ColUID;
                        switch (colUId)
                        {
                            case "2":
                                // A change in column "2" applies default statuses to the edited
                                // row only.
                                Helpers.BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SetBubbleEvent(true);
                try
                {
                    // A failure here goes to the status bar and loading continues, so the item
                    // code, font size and revision list are still set up.
                    new BatchesSetupFormUpdater().UpdateForm(itemEvent.CurrentForm, "41");
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", ex.Message);
                }
                // The starting item code comes from the upper selected row rather than from a
                // fixed row.
                _CurrItemCode = Helpers.BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, Helpers.BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
                Helpers.BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                Helpers.BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);

                Helpers.ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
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
                var cfl = itemEvent.CFL_Event;
                if (cfl.ChooseFromListUID == "CFL_RevisionCode")
                {
                    var form = itemEvent.CurrentForm;
                    // The list conditions are built from the item code of the selected row in
                    // matrix "35", or from the held code if no row is selected.
                    Helpers.ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cfl.ChooseFromListUID, GetSelectedItemCode(form));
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
                var cfl = itemEvent.CFL_Event;
                // This guards against a cancelled or empty choice, which would make GetValue at
                // offset 0 fail.
                if (cfl != null && cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                {
                    switch (cfl.ChooseFromListUID)
                    {
                        case "CFL_RevisionCode":
                            {
                                var form = itemEvent.CurrentForm;
                                // Only the first selected object is used; its U_Code and
                                // U_Description go to U_Revision and U_RevisionDesc in the event
                                // row of matrix "3".
                                Helpers.ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row, cfl.SelectedObjects.GetValue("U_Code", 0), cfl.SelectedObjects.GetValue("U_Description", 0), true);
                            }
                            break;

                        default:
                            break;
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
            bool res;
            try
            {
                // Any other form type returns false.
                res = itemEvent.FormTypeEx == "41";
            }
            catch (Exception ex)
            {
                throw;
            }

            return res;
        }
        /// <summary>
        /// Reads the ItemCode of the selected matrix "35" row from the SBDR data source.
        /// </summary>
        private string GetSelectedItemCode(Form form)
        {
            var items = form.Items;
            var item = items.Item("35");
            var matrix = item.Specific as Matrix;
            var dataSources = form.DataSources;
            var dbDataSources = dataSources.DBDataSources;
            var dbBatchesHeader = dbDataSources.Item("SBDR");
            try
            {
                // GetNextSelectedRow returns a 1-based row while GetValue takes a 0-based offset;
                // for example, row 3 reads offset 2. With no row selected the item code held by
                // the handler is used.
                var row = matrix.GetNextSelectedRow();
                if (row < 1)
                    return _CurrItemCode;
                return dbBatchesHeader.GetValue("ItemCode", row - 1);
            }
            finally
            {
                // The finally block releases every COM object on both return paths.
                Memory.ReleaseComObject(dbBatchesHeader, dbDataSources, dataSources, matrix, item, items);
            }
        }
    }
}
