/*
 * Drives a quality-control inventory-transfer selector form (form type "DORBEFEN_QCTBatchInvTsr")
 * that shows a batch matrix and a serial matrix, each backed by its own data table. As the user
 * edits batch quantities or ticks serial rows, the chosen quantity is written into the
 * "QtyToTransfer" column, and the selected and remaining totals in the form's user data sources
 * are recomputed. Pressing item "1" hands the work to the InventoryTransferSelectorsManager entry
 * stored under the form's UID, so that entry must be registered before then; closing the form
 * removes it. Link arrows in either matrix open the related batch or serial detail form, and every
 * COM object taken from the form is released in finally blocks.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.InventoryTransferSelectors.BatchInventoryTransferSelector
{
    using System;
    using System.Globalization;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Documents.QualityControl;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.Tools.InventoryTransferSelectors;
    using SAPbouiCOM;
    using DI = CylaLia.Core.DI;

    [EnableEvent("DORBEFEN_QCTBatchInvTsr")]
    internal class BatchInventoryTransferSelector : ApplicationItemEvent
    {
        /// <summary>
        /// Cast to BoFormObjectEnum and passed to Application.OpenForm when a serial link arrow is
        /// pressed.
        /// </summary>
        private const int SerialNumberDetailsFormObject = 10000045;

        public BatchInventoryTransferSelector()
        {
        }

        /// <summary>
        /// Item "1" runs the transfer and closes the form. Any other click goes to
        /// CalculateSelectedRows, which acts only on the serial matrix's "Selected" column, so
        /// ticking a serial checkbox updates the totals.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var activeForm = itemEvent.CurrentForm;
            try
            {
                var itemId = itemEvent.ItemUID;
                switch (itemId)
                {
                    case "1":
                    {
                        // The manager is looked up by FormUID, so it must already have been stored
                        // for this form instance.
                        var manager = InventoryTransferSelectorsManager.Instances[FormUID];
                        manager.DoInventoryTransfer();
                        // The form is closed only after DoInventoryTransfer returns. If that call
                        // throws, the form stays open and only the finally release runs.
                        activeForm.Close();
                        break;
                    }
                    default:
                    {
                        CalculateSelectedRows(itemEvent);
                        break;
                    }
                }
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(activeForm);
            }
        }

        /// <summary>
        /// Double-clicking the batch matrix calls CalculateSelectedRows, which has no batch branch,
        /// so it changes nothing there.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var activeForm = itemEvent.CurrentForm;
            try
            {
                var itemId = itemEvent.ItemUID;
                switch (itemId)
                {
                    case "BatDataMtx":
                        CalculateSelectedRows(itemEvent);
                        break;
                }
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(activeForm);
            }
        }

        /// <summary>
        /// Drops this form's manager so that Instances does not keep entries for closed forms. The
        /// ContainsKey check makes a second close, or a form that never had a manager, harmless.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (InventoryTransferSelectorsManager.Instances.ContainsKey(FormUID))
            {
                InventoryTransferSelectorsManager.Instances.Remove(FormUID);
            }
        }

        /// <summary>
        /// Runs before the default link behaviour. For the handled columns, SetBubbleEvent(false)
        /// cancels that default whether or not a detail form was opened.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                var matrixId = itemEvent.ItemUID;
                switch (matrixId)
                {
                    case "BatDataMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "Batch":
                                var itemCode = GetUserDataSourceValue(form, "ItemCode");
                                // itemEvent.Row counts matrix rows from 1 and data table rows
                                // count from 0, so matrix row 3 reads data table row 2.
                                var batchNumber = GetDataTableValue(form,
                                    "BatDataMtx",
                                    "BatchDtTb",
                                    "Batch", itemEvent.Row - 1);
                                var batNumCode =
                                    QualityControlTools.GetAdditionalBatchDetailsCode(string.Empty, itemCode,
                                        batchNumber);
                                // An empty code means no batch details record was found; the
                                // default link is still suppressed below.
                                if (!String.IsNullOrEmpty(batNumCode))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_85",
                                        batNumCode, CylaLia.ProcessForce.API.Core.ObjectTypes.ftQCBatchNumberMD, false);
                                }

                                SetBubbleEvent(false);
                                break;
                        }

                        break;
                    case "SerDataMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "MnfSerial":
                            case "SerialNum":
                            case "LotNumber":
                                var itemCode = GetUserDataSourceValue(form, "ItemCode");
                                var serialSysNo = GetDataTableValue(form,
                                    "SerDataMtx",
                                    "SerialDtTb", "SysNumber",
                                    itemEvent.Row - 1);
                                var serialAbsEntry =
                                    QualityControlTools.GetSerialAbsEntryCode(string.Empty, itemCode,
                                        int.Parse(serialSysNo));
                                // A non-positive entry is treated as not found, and no form is
                                // opened.
                                if (serialAbsEntry > 0)
                                {
                                    ConnectionHolder.Application.OpenForm((BoFormObjectEnum)SerialNumberDetailsFormObject, "",
                                        serialAbsEntry.ToString());
                                }

                                SetBubbleEvent(false);
                                break;
                        }

                        break;
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a batch "QtyToTr" cell is validated, the value is first clamped to the available
        /// quantity and then the batch totals are recomputed. This order lets the totals use the
        /// clamped figure.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var itemId = itemEvent.ItemUID;

            switch (itemId)
            {
                case "BatDataMtx":
                    var columnId = itemEvent.ColUID;
                    switch (columnId)
                    {
                        case "QtyToTr":

                            {
                                ValidateQuantityToTransfer(itemEvent);
                                CalculateTransferQuantity(itemEvent.CurrentForm, true);
                                break;
                            }
                    }

                    break;
            }
        }

        /// <summary>
        /// Covers keyboard changes to a serial "Selected" cell, for example toggling it with a key,
        /// the same way a click does.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CalculateSelectedRows(itemEvent);
        }

        private void CalculateSelectedRows(PItemEvent itemEvent)
        {
            var itemId = itemEvent.ItemUID;

            switch (itemId)
            {
                case "SerDataMtx":
                    var columnId = itemEvent.ColUID;
                    switch (columnId)
                    {
                        case "Selected":
                            // SelectSerial must run first because it writes the row's
                            // "QtyToTransfer" that CalculateTransferQuantity then sums.
                            SelectSerial(itemEvent);
                            CalculateTransferQuantity(itemEvent.CurrentForm,false);
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Caps the entered quantity at the row's available quantity. For example, 12 entered
        /// against 8 available stores 8 in "QtyToTransfer" and reloads the matrix to show it. An
        /// empty entry leaves the data table untouched.
        /// </summary>
        private void ValidateQuantityToTransfer(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dtBatch = dataTables.Item("BatchDtTb");

            Items items = form.Items;
            Item batchItem = items.Item("BatDataMtx");
            Matrix batchGrid = batchItem.Specific as Matrix;
            try
            {
                form.Freeze(true);
                // Flushing first makes the data table hold the user's current matrix edits before
                // row values are read and written back.
                batchGrid.FlushToDataSource();

                EditText qtyToTransfer = batchGrid.GetCellSpecific("QtyToTr", itemEvent.Row);
                EditText availableQuantity = batchGrid.GetCellSpecific("AvailQty", itemEvent.Row);

                string qtyToTransferValue = qtyToTransfer.Value;
                string availableQuantityValue = availableQuantity.Value;

                double inVal = 0, maxVal = 0;

                if (!string.IsNullOrEmpty(qtyToTransferValue))
                {
                    // Both cell values are parsed with the invariant culture; a parse failure is
                    // swallowed by the catch and nothing is written.
                    inVal = Convert.ToDouble(qtyToTransferValue, CultureInfo.InvariantCulture);
                    maxVal = Convert.ToDouble(availableQuantityValue, CultureInfo.InvariantCulture);
                    if (inVal > maxVal)
                        inVal = maxVal;
                    dtBatch.SetValue("QtyToTransfer", itemEvent.Row - 1, inVal);
                    batchGrid.LoadFromDataSourceEx(false);
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when an exception
                // occurs.
                form.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(batchGrid);
                DI.Tools.Memory.ReleaseComObject(batchItem);
                DI.Tools.Memory.ReleaseComObject(items);
                DI.Tools.Memory.ReleaseComObject(dtBatch);
                DI.Tools.Memory.ReleaseComObject(dataTables);
                DI.Tools.Memory.ReleaseComObject(dataSource);
                DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Remaining is TotNoOfSam minus the transferred-in sum minus the selected sum, floored at
        /// 0. For example, 10 samples with 3 already transferred and 4 selected gives RemainQty 3
        /// and SelectdQty 4. Selecting 9 instead gives -2, which is shown as 0.
        /// </summary>
        private bool CalculateTransferQuantity(Form form, bool forBatch)
        {
            // Any failure is swallowed and reported by returning false.
            bool result = true;
            string dataTableId = forBatch ? "BatchDtTb" : "SerialDtTb";
            string quantityToTransferColumnId = forBatch ? "QtyToTransfer" : "QtyToTransfer";
            string transferedQuantityColumnId = forBatch? "TransfQtyIn": "TransfQtyIn";
            string gridId = forBatch ? "BatDataMtx": "SerDataMtx";

            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            DataTable dt = dataTables.Item(dataTableId);

            Items items = form.Items;
            Item gridItem = items.Item(gridId);
            Matrix grid = gridItem.Specific as Matrix;
            try
            {
                form.Freeze(true);

                grid.FlushToDataSource();
                // Both sums read the data table after the flush above, so they include the edit
                // that triggered the recalculation.
                double totalNoOfSamples = Convert.ToDouble(GetUserDataSourceValue(form, "TotNoOfSam"), CultureInfo.InvariantCulture);
                double sumOfSelectedQty = CalculateSumOfGridColumn(dt, quantityToTransferColumnId);
                double sumOfTransferedQty = CalculateSumOfGridColumn(dt, transferedQuantityColumnId);
                double remainQuantity = totalNoOfSamples - sumOfTransferedQty - sumOfSelectedQty;
                // The totals are written with the current culture's ToString, while TotNoOfSam is
                // read back with the invariant culture.
                SetUserDataSourceValue(form, "RemainQty", (remainQuantity < 0 ? 0 : remainQuantity).ToString());
                SetUserDataSourceValue(form, "SelectdQty", sumOfSelectedQty.ToString());
            }
            catch (Exception)
            {
                // A failure leaves RemainQty and SelectdQty as they were, for example when
                // TotNoOfSam is not a number or a column holds a non-double value.
                result = false;
            }
            finally
            {
                form.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(grid);
                DI.Tools.Memory.ReleaseComObject(gridItem);
                DI.Tools.Memory.ReleaseComObject(items);
                DI.Tools.Memory.ReleaseComObject(dt);
                DI.Tools.Memory.ReleaseComObject(dataTables);
                DI.Tools.Memory.ReleaseComObject(dataSource);
                DI.Tools.Memory.ReleaseComObject(form);
            }
            return result;
        }

        /// <summary>
        /// A checked serial row gets its full "AvailQty" as the quantity to transfer, and an
        /// unchecked row gets 0. The result is written to the data table and then reloaded into the
        /// matrix so the grid shows it.
        /// </summary>
        private void SelectSerial(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dtSerial = dataTables.Item("SerialDtTb");

            var items = form.Items;
            Item serialItem = items.Item("SerDataMtx");
            Matrix serialGrid = serialItem.Specific as Matrix;
            try
            {
                form.Freeze(true);

                serialGrid.FlushToDataSource();

                CheckBox selectCell = serialGrid.GetCellSpecific("Selected", itemEvent.Row);
                EditText qtyToTransfer = serialGrid.GetCellSpecific("AvailQty", itemEvent.Row);

                double transferValue = 0;

                if (selectCell.Checked)
                {
                    // If TryParse fails, transferValue stays 0, so an unparsable available
                    // quantity counts as nothing selected.
                    double.TryParse(qtyToTransfer.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out transferValue);
                }

                dtSerial.SetValue("QtyToTransfer", itemEvent.Row - 1,
                    transferValue);
                serialGrid.LoadFromDataSourceEx(false);
            }
            catch
            {
                // ignored
            }
            finally
            {
                form.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(serialGrid);
                DI.Tools.Memory.ReleaseComObject(serialItem);
                DI.Tools.Memory.ReleaseComObject(items);
                DI.Tools.Memory.ReleaseComObject(dtSerial);
                DI.Tools.Memory.ReleaseComObject(dataTables);
                DI.Tools.Memory.ReleaseComObject(dataSource);
                DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_QCTBatchInvTsr" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QCTBatchInvTsr";
        }
        /// <summary>
        /// Reads a user data source value by its ID and releases the intermediate COM objects even
        /// though the value is returned from inside the try.
        /// </summary>
        private static string GetUserDataSourceValue(Form form, string id)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var uds = userDataSources.Item(id);
            try
            {
                return uds.ValueEx;
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(uds);
                DI.Tools.Memory.ReleaseComObject(userDataSources);
                DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }
        private static void SetUserDataSourceValue(Form form, string id, string value)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var uds = userDataSources.Item(id);
            try
            {
                uds.ValueEx = value;
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(uds);
                DI.Tools.Memory.ReleaseComObject(userDataSources);
                DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }
        /// <summary>
        /// Flushes the matrix before reading so the returned cell reflects unsaved edits. rowNo is
        /// a 0-based data table row, and the value is returned as its string form.
        /// </summary>
        private static string GetDataTableValue(Form form, string matrixId, string dataTableId, string columnId,
            int rowNo)
        {
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var reportMasterData = dataTables.Item(dataTableId);
            var items = form.Items;
            var item = items.Item(matrixId);
            Matrix grid = item.Specific as Matrix;
            try
            {
                grid.FlushToDataSource();
                return reportMasterData.GetValue(columnId, rowNo).ToString();
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(grid);
                DI.Tools.Memory.ReleaseComObject(item);
                DI.Tools.Memory.ReleaseComObject(items);
                DI.Tools.Memory.ReleaseComObject(reportMasterData);
                DI.Tools.Memory.ReleaseComObject(dataTables);
                DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }
        /// <summary>
        /// Adds up one column over every data table row and returns 0 for an empty table. The cast
        /// needs each cell to be a boxed double, so a column of any other type throws here.
        /// </summary>
        private double CalculateSumOfGridColumn(DataTable dataTable, string columnId)
        {
            double result = 0;
            var rows = dataTable.Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                result += (double)dataTable.GetValue(columnId, i);
            }
            return result;
        }
    }
}
