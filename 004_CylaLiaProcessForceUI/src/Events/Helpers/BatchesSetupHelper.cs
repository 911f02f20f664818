/*
 * Static helpers for an SAP Business One form that work with its matrices and data sources. They
 * read an item code from matrix "35", find the first selected row there, write an item code into
 * user data source "ItmDs", change the font size of a few items, and fill a batch row in matrix
 * "3" with default statuses from the global batch settings. Most helpers release the COM objects
 * they fetch, child objects before their parents, and every catch block only rethrows.
 * SetDefaultBatchStatuses gets its defaults from the private GetDefaultBatchStatuses query. When a
 * combo cannot be activated, it shows a translated warning instead of changing the value.
 */
using CylaLia.ProcessForce.API.Documents._Other_.AdditionalBatchDetails;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    public static class BatchesSetupHelper
    {
        /// <summary>
        /// Returns the column-5 cell value of a 1-based row in matrix "35", or null when the row is
        /// out of range; for example, with RowCount 3, rows 0 and 4 both give null without touching
        /// any cell.
        /// </summary>
        public static string GetItemCode(Form form, int row)
        {
            try
            {
                string itemCode = null;
                var items = form.Items;
                var matrixItem = items.Item("35");
                var matrix = matrixItem.Specific as Matrix;

                // Matrix rows are 1-based, so valid rows run from 1 through RowCount inclusive.
                if (row <= matrix.RowCount && row > 0)
                {
                    EditText itemCodeCell = matrix.GetCellSpecific(5, row) as EditText;
                    itemCode = itemCodeCell.Value;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(itemCodeCell);
                }

                // The matrix, its item and the items collection are released on the normal path
                // only, after the value has been copied into a managed string.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(matrix);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(matrixItem);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(items);
                return itemCode;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the label, edit text and link items together with item "7", the flag true and the
        /// value 10 to FormTools.UpdateFontSize; any missing item id makes Items.Item throw, and
        /// the exception is rethrown.
        /// </summary>
        public static void UpdateFontSize(Form form)
        {
            try
            {
                var items = form.Items;
                CylaLia.ProcessForce.API.UI.Tools.FormTools.UpdateFontSize(
                    new[] {
                        items.Item("ItmLb"),
                        items.Item("ItmEt"),
                        items.Item("RevCLnk")
                    },
                    items.Item("7"),
                    true,
                    10
                );
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes itemCode into the form's user data source "ItmDs", so anything bound to that
        /// source sees the new value.
        /// </summary>
        public static void SetItemCodeDs(Form form, string itemCode)
        {
            try
            {
                var sapDataSource = form.DataSources;
                var userDataSources = form.DataSources.UserDataSources;
                UserDataSource itemCodeDs = userDataSources.Item("ItmDs");
                itemCodeDs.Value = itemCode;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemCodeDs);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSources);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sapDataSource);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the lowest-numbered selected row of matrix "35" and leaves the selection itself
        /// unchanged.
        /// </summary>
        public static int GetUpperRowSelected(Form form)
        {
            try
            {
                var items = form.Items;
                var matrixItem = items.Item("35");
                var matrix = matrixItem.Specific as Matrix;

                // Starting the search from 0 returns the first row in row order; when no row
                // is selected the matrix returns its not-found value, which callers must check.
                var upperRow = matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);

                System.Runtime.InteropServices.Marshal.ReleaseComObject(matrix);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(matrixItem);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(items);
                return upperRow;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the global batch settings and chooses the ProcessForce or the SAP default columns
        /// by the flag. The stored batch status text goes through two BatchStatusConverter.Convert
        /// calls and an int cast, so Item1 is that number as a string. Item2 is the QC status
        /// exactly as stored. The record set is disposed when the using block ends.
        /// </summary>
        private static Tuple<string, string> GetDefaultBatchStatuses(bool forPfDocument = false)
        {
            using (var records = API.Queries.Query.SystemQueries.GetGlobalBatchSettings("", ""))
            {
                var defaultBatchStatus = (int)BatchStatusConverter.Convert(BatchStatusConverter.Convert((string)records.Fields.Item(forPfDocument ? "U_PFDfBS" : "U_SapDfBS").Value));
                var defaultQCStatus = (string)records.Fields.Item(forPfDocument ? "U_PFDfQCS": "U_SapDfQCS").Value;
                return Tuple.Create(defaultBatchStatus.ToString(), defaultQCStatus);
            }
               
        }

        /// <summary>
        /// Sets the batch status (column "9") and QC status (column "U_QCStatus") combos of one row
        /// in matrix "3" to the defaults. Nothing happens when the batch number cell (column "2")
        /// is missing or empty. The call uses the SAP default columns, because
        /// GetDefaultBatchStatuses is called without an argument.
        /// </summary>
        public static void SetDefaultBatchStatuses(Form form, int rowNo)
        {
            try
            {
                var items = form.Items;
                var matrixItem = items.Item("3");
                var matrix = matrixItem.Specific as Matrix;

                var editTextBatchNumber = matrix.GetCellSpecific("2", rowNo) as EditText;
                var comboboxBatchStatus = matrix.GetCellSpecific("9", rowNo) as ComboBox;
                var comboboxQCStatus = matrix.GetCellSpecific("U_QCStatus", rowNo) as ComboBox;
                try
                {
                    if (editTextBatchNumber != null && !String.IsNullOrEmpty(editTextBatchNumber.Value))
                    {
                        var defaultStatuses = GetDefaultBatchStatuses();
                        var defaultBatchStatus = defaultStatuses.Item1;
                        var defaultQCStatus = defaultStatuses.Item2;
                        // An empty default leaves the batch status as it is; the QC status is
                        // still handled separately below.
                        if (!String.IsNullOrEmpty(defaultBatchStatus))
                        {
                            var currentBatchStatus = comboboxBatchStatus.Value;
                            if (currentBatchStatus != defaultBatchStatus)
                            {
                                // Setting Active and then reading it back checks whether the cell
                                // can take focus. Only then is Select attempted; otherwise the
                                // value stays unchanged and a warning is shown.
                                comboboxBatchStatus.Active = true;
                                if (comboboxBatchStatus.Active)
                                {
                                    comboboxBatchStatus.Select(defaultBatchStatus, BoSearchKey.psk_ByValue);
                                }
                                else
                                {
                                    // Collects value/description pairs from the combo's valid
                                    // values so the warning can show readable descriptions instead
                                    // of raw codes.
                                    var batchStatusValues = new System.Collections.Generic.List<Tuple<string, string>>();
                                    foreach (ValidValue statusValidValue in comboboxBatchStatus.ValidValues)
                                    {
                                        batchStatusValues.Add(Tuple.Create(statusValidValue.Value, statusValidValue.Description));
                                    }
                                    // FirstOrDefault gives null when no valid value matches, and
                                    // the ?? turns that into an empty description; for example,
                                    // current "A" with valid values "B" and "C" shows "" for the
                                    // current status.
                                    var currentBatchStatusDescription = batchStatusValues.Where(x => x.Item1 == currentBatchStatus).Select(x => x.Item2).FirstOrDefault() ?? "";
                                    var defaultBatchStatusDescription = batchStatusValues.Where(x => x.Item1 == defaultBatchStatus).Select(x => x.Item2).FirstOrDefault() ?? "";

                                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("CT_CantChangeBatchStatusToDefault", editTextBatchNumber.Value, currentBatchStatusDescription, defaultBatchStatusDescription), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                                }
                            }
                        }

                        // The QC status follows the same activate-or-warn steps as the batch
                        // status, independently, so a failure on one does not stop the other.
                        if (!String.IsNullOrEmpty(defaultQCStatus))
                        {
                            var currentQCStatus = comboboxQCStatus.Value;
                            if (currentQCStatus != defaultQCStatus)
                            {
                                comboboxQCStatus.Active = true;
                                if (comboboxQCStatus.Active)
                                {
                                    comboboxQCStatus.Select(defaultQCStatus, BoSearchKey.psk_ByValue);
                                }
                                else
                                {
                                    var qcStatusValues = new System.Collections.Generic.List<Tuple<string, string>>();
                                    foreach (ValidValue qcStatusValidValue in comboboxQCStatus.ValidValues)
                                    {
                                        qcStatusValues.Add(Tuple.Create(qcStatusValidValue.Value, qcStatusValidValue.Description));
                                    }
                                    var currentQCStatusDescription = qcStatusValues.Where(x => x.Item1 == currentQCStatus).Select(x => x.Item2).FirstOrDefault() ?? "";
                                    var defaultQCStatusDescription = qcStatusValues.Where(x => x.Item1 == defaultQCStatus).Select(x => x.Item2).FirstOrDefault() ?? "";
                                    // The message uses the batch number from column "2" to name
                                    // the row that kept its QC status.
                                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("CT_CantChangeBatchQCStatusToDefault", editTextBatchNumber.Value, currentQCStatusDescription, defaultQCStatusDescription), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even when any step above throws, releasing the three cell objects, the
                    // matrix, its item and the items collection in one call.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(comboboxQCStatus, comboboxBatchStatus, editTextBatchNumber, matrix, matrixItem, items);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
