/*
 * Handles item events for the batch/serial inventory-transfer selector form of a quality control
 * test. The form has a batch matrix and a serial matrix, each bound to a data table. When the user
 * edits a batch quantity or ticks a serial row, the code writes the per-row quantity to transfer
 * into that data table. It then recomputes the form's remaining and selected totals. Pressing item
 * "1" hands the work to the selector registered for this form UID in
 * InventoryTransferSelectorsManager. Closing the form removes that registration. Every helper
 * releases the COM objects it obtains in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.InventoryTransferSelectors.BatchInventoryTransferSelector
{
    using System;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Documents.QualityControl;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.Tools.InventoryTransferSelectors;

    using SAPbouiCOM;

    using Form = SAPbouiCOM.Form;
    using Tools = CylaLia.Core.DI.Tools;

    /// <summary>
    /// The attribute and HandleEvent use the same form type string, so this class only reacts to
    /// events from forms of that type.
    /// </summary>
    [EnableEvent("DORBEFEN_QCTBatchInvTsr")]
    internal class BatchInventoryTransferSelector : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // Item "1" runs the transfer through the selector stored under this form's UID and
                // then closes the form. A click on any other item goes to CalculateSelectedRows,
                // which only acts on the serial matrix's Selected column.
                if (itemEvent.ItemUID == "1")
                {
                    InventoryTransferSelectorsManager.Instances[FormUID].DoInventoryTransfer();
                    form.Close();
                }
                else
                    CalculateSelectedRows(itemEvent);
            }
            finally
            {
                Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // A double click on the batch matrix still passes through CalculateSelectedRows,
                // whose item check requires the serial matrix, so it changes nothing there.
                if (itemEvent.ItemUID == "BatDataMtx")
                    CalculateSelectedRows(itemEvent);
            }
            finally
            {
                Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Dropping the entry keeps the manager from holding a selector for a form that no
            // longer exists. The key check lets a close without a registration pass quietly.
            if (InventoryTransferSelectorsManager.Instances.ContainsKey(FormUID))
                InventoryTransferSelectorsManager.Instances.Remove(FormUID);
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                var itemUID = itemEvent.ItemUID;
                // Matrix rows are 1-based and data table rows are 0-based, so matrix row 3 reads
                // data table row 2.
                if ((itemUID == "BatDataMtx") && (itemEvent.ColUID == "Batch"))
                {
                    var itemCode = GetUserDataSourceValue(form, "ItemCode");
                    var batchNo = GetDataTableValue(form, "BatDataMtx", "BatchDtTb", "Batch", itemEvent.Row - 1);
                    var absEntry = QualityControlTools.GetAdditionalBatchDetailsCode(string.Empty, itemCode, batchNo);

                    // The master data form opens only when a code was found. The bubble is
                    // cancelled either way, so the default link action never runs for this column.
                    if (!string.IsNullOrEmpty(absEntry))
                        FormOpener.OpenMasterDataForm("DORBEFEN_85", absEntry);

                    SetBubbleEvent(false);
                }
                else
                {
                    var columnUid = itemEvent.ColUID;

                    if ((itemUID == "SerDataMtx") && (columnUid == "MnfSerial" || columnUid == "SerialNum" || columnUid == "LotNumber"))
                    {
                        var itemCode = GetUserDataSourceValue(form, "ItemCode");
                        var serialNo = GetDataTableValue(form, "SerDataMtx", "SerialDtTb", "SysNumber", itemEvent.Row - 1);
                        // SysNumber is parsed as an int. If parsing or the lookup throws, the
                        // empty catch swallows the exception, and SetBubbleEvent(false) below is
                        // not reached.
                        var absEntry = QualityControlTools.GetSerialAbsEntryCode(string.Empty, itemCode, int.Parse(serialNo));

                        // A result of zero or less opens nothing, but the default link action is
                        // still suppressed.
                        if (absEntry > 0)
                            CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_SerialNumbersDetails, "", absEntry.ToString());
                        
                        SetBubbleEvent(false);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the batch matrix's QtyToTr column triggers the work: the row's quantity is
            // clamped first, then the batch totals are recomputed from the updated data table.
            if ((itemEvent.ItemUID == "BatDataMtx") && (itemEvent.ColUID == "QtyToTr"))
            {
                ValidateQuantityToTransfer(itemEvent);
                CalculateTransferQuantity(itemEvent.CurrentForm, true);
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Key presses share the click path, so a serial row's Selected checkbox toggled from
            // the keyboard also updates the totals.
            CalculateSelectedRows(itemEvent);
        }

        private void CalculateSelectedRows(PItemEvent itemEvent)
        {
            if ((itemEvent.ItemUID == "SerDataMtx") && (itemEvent.ColUID == "Selected"))
            {
                SelectSerial(itemEvent);
                CalculateTransferQuantity(itemEvent.CurrentForm, false);
            }
        }

        /// <summary>
        /// Caps the quantity entered in a batch row at that row's available quantity. An empty cell
        /// leaves the data table unchanged.
        /// </summary>
        private void ValidateQuantityToTransfer(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var formDataSources = form.DataSources;
            var dataTables = formDataSources.DataTables;
            var batchDataTable = dataTables.Item("BatchDtTb");
            var formItems = form.Items;
            var batchDataGridMatrixItem = formItems.Item("BatDataMtx");
            var batchDataGridMatrix = batchDataGridMatrixItem.Specific as Matrix;

            try
            {
                // Freezing stops the form from redrawing during the flush and reload. The finally
                // block always unfreezes it.
                form.Freeze(true);
                // Flushing first copies the just-edited cell into BatchDtTb, so the reload below
                // starts from the user's input.
                batchDataGridMatrix.FlushToDataSource();
                EditText qtyToTransferEditText = batchDataGridMatrix.GetCellSpecific("QtyToTr", itemEvent.Row);
                EditText availableQtyEditText = batchDataGridMatrix.GetCellSpecific("AvailQty", itemEvent.Row);

                var qtyToTransfer = qtyToTransferEditText.Value;
                var availableQty = availableQtyEditText.Value;

                double qtyToTransferDouble = 0;
                double availableQtyDouble = 0;

                if (!string.IsNullOrEmpty(qtyToTransfer))
                {
                    // Both cells are parsed with the invariant culture. A value that will not
                    // parse throws here, and the empty catch skips the rewrite.
                    qtyToTransferDouble = Convert.ToDouble(qtyToTransfer, System.Globalization.CultureInfo.InvariantCulture);
                    availableQtyDouble = Convert.ToDouble(availableQty, System.Globalization.CultureInfo.InvariantCulture);

                    // Example: with 12 entered and 10 available, 10 is stored. With 8 entered, 8
                    // is kept.
                    if (qtyToTransferDouble > availableQtyDouble)
                        qtyToTransferDouble = availableQtyDouble;

                    batchDataTable.SetValue("QtyToTransfer", itemEvent.Row - 1, qtyToTransferDouble.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    // Reloading pushes the clamped value from the data table back into the matrix
                    // cell.
                    batchDataGridMatrix.LoadFromDataSourceEx(false);
                }
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(batchDataGridMatrix);
                Tools.Memory.ReleaseComObject(batchDataGridMatrixItem);
                Tools.Memory.ReleaseComObject(formItems);
                Tools.Memory.ReleaseComObject(batchDataTable);
                Tools.Memory.ReleaseComObject(dataTables);
                Tools.Memory.ReleaseComObject(formDataSources);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Computes the totals for the batch or serial table and writes them to RemainQty and
        /// SelectdQty. Both branches use the same column names and differ only in the table and
        /// matrix names. Returns false when any step throws, leaving the displayed totals
        /// unchanged.
        /// </summary>
        private bool CalculateTransferQuantity(Form form, bool forBatch)
        {
            var retValue = true;
            var dtName = forBatch ? "BatchDtTb" : "SerialDtTb";
            var column = forBatch ? "QtyToTransfer" : "QtyToTransfer";
            var transferredColumn = forBatch ? "TransfQtyIn" : "TransfQtyIn";
            var matrixName = forBatch ? "BatDataMtx" : "SerDataMtx";

            var formDataSources = form.DataSources;
            var dataTables = formDataSources.DataTables;
            var dataTable = dataTables.Item(dtName);
            var formItems = form.Items;
            var dataGridMatrixItem = formItems.Item(matrixName);
            var dataGridMatrix = dataGridMatrixItem.Specific as Matrix;

            try
            {
                form.Freeze(true);
                dataGridMatrix.FlushToDataSource();

                var totalNoOfSamples = Convert.ToDouble(GetUserDataSourceValue(form, "TotNoOfSam"), System.Globalization.CultureInfo.InvariantCulture);
                var sumOfSelectedQty = CalculateSumOfGridColumn(dataTable, column);
                var sumOfTransferredQty = CalculateSumOfGridColumn(dataTable, transferredColumn);
                // Example: 10 samples, 3 already transferred and 5 selected leave 2. With 9
                // selected the result is -2, and it is shown as 0.
                var remainingQty = totalNoOfSamples - sumOfTransferredQty - sumOfSelectedQty;
                
                // Values are formatted for display through DoubleConverter, while TotNoOfSam is
                // read with the invariant culture.
                SetUserDataSourceValue(form, "RemainQty", CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.ConvertToUI(remainingQty < 0 ? 0 : remainingQty));
                SetUserDataSourceValue(form, "SelectdQty", CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.ConvertToUI(sumOfSelectedQty));
            }
            catch (Exception)
            {
                retValue = false;
            }
            finally
            {
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(dataGridMatrix);
                Tools.Memory.ReleaseComObject(dataGridMatrixItem);
                Tools.Memory.ReleaseComObject(formItems);
                Tools.Memory.ReleaseComObject(dataTable);
                Tools.Memory.ReleaseComObject(dataTables);
                Tools.Memory.ReleaseComObject(formDataSources);
                Tools.Memory.ReleaseComObject(form);
            }

            return retValue;
        }

        /// <summary>
        /// Stores the row's full available quantity as its transfer quantity when the Selected box
        /// is checked, and 0 when it is not.
        /// </summary>
        private void SelectSerial(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var formDataSources = form.DataSources;
            var dataTables = formDataSources.DataTables;
            var batchDataTable = dataTables.Item("SerialDtTb");
            var formItems = form.Items;
            var batchDataGridMatrixItem = formItems.Item("SerDataMtx");
            var serialDataGridMatrix = batchDataGridMatrixItem.Specific as Matrix;

            try
            {
                form.Freeze(true);
                serialDataGridMatrix.FlushToDataSource();
                CheckBox selectedCkBox = serialDataGridMatrix.GetCellSpecific("Selected", itemEvent.Row);
                EditText availableQtyEditText = serialDataGridMatrix.GetCellSpecific("AvailQty", itemEvent.Row);

                double qtyToTransfer = 0;

                if (selectedCkBox.Checked)
                    double.TryParse(availableQtyEditText.Value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out qtyToTransfer);

                // The data table row is the matrix row minus one. The value is stored as a double,
                // which CalculateSumOfGridColumn later casts back.
                batchDataTable.SetValue("QtyToTransfer", itemEvent.Row - 1, qtyToTransfer);
                serialDataGridMatrix.LoadFromDataSourceEx(false);
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(serialDataGridMatrix);
                Tools.Memory.ReleaseComObject(batchDataGridMatrixItem);
                Tools.Memory.ReleaseComObject(formItems);
                Tools.Memory.ReleaseComObject(batchDataTable);
                Tools.Memory.ReleaseComObject(dataTables);
                Tools.Memory.ReleaseComObject(formDataSources);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Filters events by form type, matching the string in the EnableEvent attribute.
            var retValue = itemEvent.FormTypeEx == "DORBEFEN_QCTBatchInvTsr";

            return retValue;
        }

        /// <summary>
        /// Reads a user data source value through ValueEx. The value is taken before the finally
        /// releases the data source objects. The form itself is left to the caller.
        /// </summary>
        private static string GetUserDataSourceValue(Form form, string id)
        {
            var formDataSources = form.DataSources;
            var userDataSources = formDataSources.UserDataSources;
            var userDataSource = userDataSources.Item(id);

            try
            {
                return userDataSource.ValueEx;
            }
            finally
            {
                Tools.Memory.ReleaseComObject(userDataSource);
                Tools.Memory.ReleaseComObject(userDataSources);
                Tools.Memory.ReleaseComObject(formDataSources);
            }
        }

        private static void SetUserDataSourceValue(Form form, string id, string value)
        {
            var formDataSources = form.DataSources;
            var userDataSources = formDataSources.UserDataSources;
            var userDataSource = userDataSources.Item(id);

            try
            {
                userDataSource.ValueEx = value;
            }
            finally
            {
                Tools.Memory.ReleaseComObject(userDataSource);
                Tools.Memory.ReleaseComObject(userDataSources);
                Tools.Memory.ReleaseComObject(formDataSources);
            }
        }

        /// <summary>
        /// Flushes the matrix first, so the value read reflects edits not yet written to the data
        /// table. The row index is 0-based, and the cell value is returned as text through
        /// ToString.
        /// </summary>
        private static string GetDataTableValue(Form form, string matrixId, string dataTableId, string columnId, int rowNo)
        {
            var formDataSources = form.DataSources;
            var dataTables = formDataSources.DataTables;
            var dataTable = dataTables.Item(dataTableId);
            var formItems = form.Items;
            var dataGridMatrixItem = formItems.Item(matrixId);
            var dataGridMatrix = dataGridMatrixItem.Specific as Matrix;

            try
            {
                dataGridMatrix.FlushToDataSource();
                return dataTable.GetValue(columnId, rowNo).ToString();
            }
            finally
            {
                Tools.Memory.ReleaseComObject(dataGridMatrix);
                Tools.Memory.ReleaseComObject(dataGridMatrixItem);
                Tools.Memory.ReleaseComObject(formItems);
                Tools.Memory.ReleaseComObject(dataTable);
                Tools.Memory.ReleaseComObject(dataTables);
                Tools.Memory.ReleaseComObject(formDataSources);
            }
        }

        /// <summary>
        /// Sums a data table column over every row. An empty table gives 0.
        /// </summary>
        private double CalculateSumOfGridColumn(DataTable dataTable, string columnId)
        {
            double retValue = 0;
            var dataRows = dataTable.Rows;

            for (int i = 0; i < dataRows.Count; i++)
            {
                // The unboxing cast needs each cell to hold a double. Any other stored type throws
                // InvalidCastException, which CalculateTransferQuantity catches and then returns
                // false.
                retValue += (double)dataTable.GetValue(columnId, i);
            }

            return retValue;
        }
    }
}
