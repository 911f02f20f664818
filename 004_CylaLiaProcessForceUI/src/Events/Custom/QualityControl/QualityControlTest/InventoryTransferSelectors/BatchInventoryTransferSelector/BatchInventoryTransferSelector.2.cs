/*
 * Drives a selector form for transferring quality-control sample stock, either as batch quantities
 * typed into BatDataMtx or as whole serial rows ticked in SerDataMtx. Click, double-click,
 * key-down and validate events go to helper methods. Those helpers flush a matrix into its data
 * table, adjust the QtyToTransfer column and recompute the SelectdQty and RemainQty user data
 * sources. Button "1" calls the selector stored for this FormUID in
 * InventoryTransferSelectorsManager.Instances and then closes the form, and closing removes that
 * entry. Link arrows in either matrix open the batch details or serial number details form.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.Models.Documents.QualityControl;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.Tools.InventoryTransferSelectors;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.InventoryTransferSelectors.BatchInventoryTransferSelector
{
    /// <summary>
    /// HandleEvent compares FormTypeEx against this same string, so the two must stay in step.
    /// </summary>
    [EnableEvent("DORBEFEN_QCTBatchInvTsr")]
    class BatchInventoryTransferSelector : ApplicationItemEvent
    {
        public BatchInventoryTransferSelector() : base() { }

        /// <summary>
        /// Item "1" runs the transfer and then closes the form; any other item goes to
        /// CalculateSelectedRows, which only acts on the Selected column of SerDataMtx.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "1":
                        {
                            // The Instances indexer is used without a ContainsKey check and there
                            // is no catch here, so a missing entry propagates out of the handler;
                            // the finally block still releases the form.
                            InventoryTransferSelectorsManager.Instances[FormUID].DoInventoryTransfer();
                            form.Close();
                            break;
                        }
                    default:
                        CalculateSelectedRows(itemEvent);
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "BatDataMtx":
                        {
                            CalculateSelectedRows(itemEvent);
                            break;
                        }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Removing the entry when the form closes stops Instances from holding selectors for
        /// closed forms; the ContainsKey check guards the removal.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (InventoryTransferSelectorsManager.Instances.ContainsKey(FormUID))
                InventoryTransferSelectorsManager.Instances.Remove(FormUID);
        }

        /// <summary>
        /// Replaces the default link behaviour of both matrices with detail forms. Any exception is
        /// swallowed, so a failed lookup or parse just leaves the link doing nothing visible.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "BatDataMtx":
                        {
                            // Only the Batch column is handled; other link columns in the batch
                            // matrix keep their default behaviour.
                            if (itemEvent.ColUID != "Batch") break;
                            string itemCode = GetUserDataSourceValue(form, "ItemCode");
                            // Matrix rows are 1-based and data table rows are 0-based, so clicking
                            // matrix row 3 reads table row 2; GetDataTableValue flushes the matrix
                            // before reading.
                            string batchNo = GetDataTableValue(form, "BatDataMtx",
                                "BatchDtTb", "Batch", itemEvent.Row - 1);
                            string detailsCode = QualityControlTools.GetAdditionalBatchDetailsCode(string.Empty, itemCode, batchNo);
                            // The details form opens only when the lookup returns a non-empty
                            // code, but the default link action is cancelled either way.
                            if (!string.IsNullOrEmpty(detailsCode))
                                FormOpener.OpenMasterDataForm("DORBEFEN_85", detailsCode);
                            SetBubbleEvent(false);
                            break;
                        }
                    case "SerDataMtx":
                        {
                            // Only these three columns are handled; other link columns of the
                            // serial matrix skip SetBubbleEvent and keep their default action.
                            if (new[] { "MnfSerial", "SerialNum", "LotNumber" }.Contains(itemEvent.ColUID))
                            {
                                string itemCode = GetUserDataSourceValue(form, "ItemCode");
                                string serialNumber = GetDataTableValue(form, "SerDataMtx",
                                    "SerialDtTb", "SysNumber", itemEvent.Row - 1);
                                // int.Parse throws on a non-numeric SysNumber; the outer catch
                                // absorbs it before SetBubbleEvent runs, so the default link
                                // action is not cancelled in that case.
                                int absEntry = QualityControlTools.GetSerialAbsEntryCode(string.Empty, itemCode, int.Parse(serialNumber));
                                // The Serial Numbers Details form opens only for a positive
                                // AbsEntry.
                                if (absEntry > 0)
                                {
                                    CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_SerialNumbersDetails, "", absEntry.ToString());
                                }
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                }
            }
            catch
            {
                // ignore errors
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clamps the typed batch quantity first, then recomputes the totals in batch mode, so the
        /// totals see the clamped value.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "BatDataMtx")
            {
                switch (itemEvent.ColUID)
                {
                    case "QtyToTr":
                        {
                            ValidateQuantityToTransfer(itemEvent);
                            CalculateTransferQuantity(itemEvent.CurrentForm, true);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Every key-down goes through CalculateSelectedRows, which only reacts to the Selected
        /// column of SerDataMtx, for example when a checkbox is toggled from the keyboard.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CalculateSelectedRows(itemEvent);
        }

        #region [ Methods ]

        /// <summary>
        /// Shared by click, double-click and key-down; recomputes the totals in serial mode after a
        /// row's checkbox changes.
        /// </summary>
        private void CalculateSelectedRows(PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "SerDataMtx")
            {
                switch (itemEvent.ColUID)
                {
                    case "Selected":
                        {
                            SelectSerial(itemEvent);
                            CalculateTransferQuantity(itemEvent.CurrentForm, false);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Caps the entered quantity at the row's available quantity. With AvailQty 5, an entry of
        /// 8 is written back as 5, while 3 stays 3. An empty entry leaves the table untouched. Both
        /// values are parsed with the invariant culture, and any parse error is swallowed silently.
        /// </summary>
        private void ValidateQuantityToTransfer(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var batchTable = dataTables.Item("BatchDtTb");
            var items = form.Items;
            var itemInstance = items.Item("BatDataMtx");
            var matrix = itemInstance.Specific as SAPbouiCOM.Matrix;
            const string transferQuantity = "QtyToTr";
            const string availQuantity = "AvailQty";
            try
            {
                form.Freeze(true);
                // Flushing first puts the user's edit into BatchDtTb; LoadFromDataSourceEx
                // afterwards redraws the matrix from the table, so the clamped value becomes
                // visible.
                matrix.FlushToDataSource();
                SAPbouiCOM.EditText qtyToTransferCell = matrix.GetCellSpecific(transferQuantity, itemEvent.Row);
                SAPbouiCOM.EditText availQtyCell = matrix.GetCellSpecific(availQuantity, itemEvent.Row);
                string qtyToTransferValue = qtyToTransferCell.Value;
                string availQuantityValue = availQtyCell.Value;
                var transferQtyValue = 0.0;
                var availQtyValue = 0.0;
                if (!string.IsNullOrEmpty(qtyToTransferValue))
                {
                    transferQtyValue = Convert.ToDouble(qtyToTransferValue, CultureInfo.InvariantCulture);
                    availQtyValue = Convert.ToDouble(availQuantityValue, CultureInfo.InvariantCulture);
                    if (transferQtyValue > availQtyValue)
                    {
                        transferQtyValue = availQtyValue;
                    }

                    // The value is written back even when it was not clamped, using the 0-based
                    // table row.
                    batchTable.SetValue("QtyToTransfer", itemEvent.Row - 1, transferQtyValue);
                    matrix.LoadFromDataSourceEx(false);
                }
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(itemInstance);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(batchTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// SelectdQty is the sum of QtyToTransfer. RemainQty is TotNoOfSam minus the sums of
        /// TransfQtyIn and QtyToTransfer, shown as 0 when negative. With 10 samples, 4 transferred
        /// and 3 selected the result is 3; with 8 selected it would be -2 and shows as 0. The
        /// method returns false if any step throws.
        /// </summary>
        private bool CalculateTransferQuantity(SAPbouiCOM.Form form, bool forBatch)
        {
            var retVal = true;
            var dataTableId = forBatch ? "BatchDtTb" : "SerialDtTb";
            // Only the table id and the matrix id depend on forBatch; the column ids are identical
            // in both modes.
            var qtyToTransferColumnId = forBatch ? "QtyToTransfer" : "QtyToTransfer";
            var transferedQtyInColumnId = forBatch ? "TransfQtyIn" : "TransfQtyIn";
            var matrixId = forBatch ? "BatDataMtx" : "SerDataMtx";

            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item(dataTableId);
            var items = form.Items;
            var itemInstance = items.Item(matrixId);
            var matrix = itemInstance.Specific as SAPbouiCOM.Matrix;
            try
            {
                form.Freeze(true);
                matrix.FlushToDataSource();
                // TotNoOfSam is parsed with the invariant culture; an empty or non-numeric value
                // throws here and the method returns false before either field is written.
                double totalNoOfSamples = Convert.ToDouble(GetUserDataSourceValue(form, "TotNoOfSam"), CultureInfo.InvariantCulture);
                var selectedQty = CalculateSumOfGridColumn(dataTable, qtyToTransferColumnId);
                var transferedQty = CalculateSumOfGridColumn(dataTable, transferedQtyInColumnId);
                double remainingQty = totalNoOfSamples - transferedQty - selectedQty;

                SetUserDataSourceValue(form, "RemainQty", DoubleConverter.Converter.ConvertToUI(remainingQty < 0 ? 0 : remainingQty));
                SetUserDataSourceValue(form, "SelectdQty", DoubleConverter.Converter.ConvertToUI(selectedQty));
            }
            catch (Exception)
            {
                retVal = false;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(itemInstance);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                // The form passed in is released here, so callers must not use that reference
                // afterwards; both callers pass itemEvent.CurrentForm directly.
                Memory.ReleaseComObject(form);
            }

            return retVal;
        }

        /// <summary>
        /// Ticking a serial row sets its QtyToTransfer to the row's full AvailQty, and unticking
        /// sets it to 0, so a serial row is either fully selected or not selected at all.
        /// </summary>
        private void SelectSerial(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var contactTable = dataTables.Item("SerialDtTb");
            var items = form.Items;
            var itemInstance = items.Item("SerDataMtx");
            var matrix = itemInstance.Specific as SAPbouiCOM.Matrix;
            const string selected = "Selected";
            const string availQuantity = "AvailQty";
            try
            {
                form.Freeze(true);
                matrix.FlushToDataSource();
                // Read after FlushToDataSource, so Checked reflects the state left by the click or
                // key press.
                SAPbouiCOM.CheckBox selectedCell = matrix.GetCellSpecific(selected, itemEvent.Row);
                SAPbouiCOM.EditText availQtyCell = matrix.GetCellSpecific(availQuantity, itemEvent.Row);
                double transferQtyValue = 0.0;
                if (selectedCell.Checked)
                {
                    // If TryParse fails, the out value is 0, so the row ends up with a quantity of
                    // 0 even though it is ticked; invariant culture treats commas as thousands
                    // separators.
                    double.TryParse(availQtyCell.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out transferQtyValue);
                }

                contactTable.SetValue("QtyToTransfer", itemEvent.Row - 1, transferQtyValue);
                matrix.LoadFromDataSourceEx(false);
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(itemInstance);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(contactTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        #endregion [ Methods ]

        #region [ Private Methods ]

        /// <summary>
        /// Returns the ValueEx string and releases the intermediate data source objects in the
        /// finally block after the value has been read.
        /// </summary>
        private static String GetUserDataSourceValue(SAPbouiCOM.Form form, string id)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var item = userDataSources.Item(id);
            try
            {
                return item.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        private static void SetUserDataSourceValue(SAPbouiCOM.Form form, string id, string value)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var item = userDataSources.Item(id);
            try
            {
                item.ValueEx = value;
            }
            finally
            {
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Flushes the matrix so that cell edits not yet stored are included; rowNo is the 0-based
        /// data table row, and the cell value is returned as a string.
        /// </summary>
        private static string GetDataTableValue(SAPbouiCOM.Form form, string matrixId, string dataTableId, string columnId, int rowNo)
        {
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var item = dataTables.Item(dataTableId);
            var items = form.Items;
            var itemInstance = items.Item(matrixId);
            var matrix = itemInstance.Specific as SAPbouiCOM.Matrix;
            try
            {
                matrix.FlushToDataSource();
                return item.GetValue(columnId, rowNo).ToString();
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(itemInstance);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// An empty table gives 0. The (double) unboxing cast needs the column to hold doubles; any
        /// other type throws InvalidCastException, which CalculateTransferQuantity catches.
        /// </summary>
        private double CalculateSumOfGridColumn(SAPbouiCOM.DataTable dataTable, string columnId)
        {
            double retVal = 0;
            var rowsCount = dataTable.Rows.Count;
            for (int i = 0; i < rowsCount; i++)
            {
                retVal += (double)dataTable.GetValue(columnId, i);
            }

            return retVal;
        }

        /// <summary>
        /// Limits this handler to forms of the type registered on the class attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QCTBatchInvTsr";
        }

        #endregion [ Private Methods ]
    }
}
