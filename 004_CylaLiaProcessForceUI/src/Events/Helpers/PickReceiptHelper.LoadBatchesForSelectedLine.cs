/*
 * Fills the batch grid on a pick receipt form with the picked batch lines that belong to the item
 * line chosen in the items table. The method reads the line number from that row and finds the
 * matching required item in the pick receipt object stored for the form. It then writes one grid
 * row per picked line that has a batch number, along with bin quantities, dates, statuses and
 * user-defined fields. Finally it updates the form's created-count and quantity totals and appends
 * one editable blank row.
 */
using System;
using System.Globalization;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Documents._Other_.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickReceiptHelper
    {
        /// <summary>
        /// The form stays frozen while rows are rebuilt, and the finally block both unfreezes it
        /// and releases the COM wrappers, even if filling fails partway.
        /// </summary>
        [ExtremeInstrumented]
        public static void LoadBatchesForSelectedLine(Form frm, int selectedRow, Form genFrm = null)
        {
            DataTable oItemsTable = frm.DataSources.DataTables.Item("dtPickItms");
            DataTable batchesTable = frm.DataSources.DataTables.Item("dtBatches");

            Grid grdBatches = (frm.Items.Item("grdBatches").Specific as Grid);

            var commonSetting = grdBatches.CommonSetting;

            frm.Freeze(true);
            try
            {
                var rowHeaders = grdBatches.RowHeaders;
                var rowsHeaderTitle = rowHeaders.TitleObject;
                rowsHeaderTitle.Caption = "#";
                Memory.ReleaseComObject(rowsHeaderTitle);
                Memory.ReleaseComObject(rowHeaders);

                // The selected row's LineNum is the key for everything below: it picks the
                // required item, and through that item the picked lines.
                int rlLineNum = oItemsTable.GetValue("LineNum", selectedRow);
                double createdQty = oItemsTable.GetValue("CreatedQty", selectedRow);
                // Rows from the previously selected line are cleared first, so the grid only ever
                // shows one item line's batches.
                batchesTable.Rows.Clear();
                // The pick receipt is fetched from FormDataHolder using the form's UniqueID and
                // the "pOrderUdo" key, then cast to IPickReceipt.
                IPickReceipt pickReceipt = (IPickReceipt)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");

                // Only the first required item whose U_LineNum matches is processed, because the
                // break at the end of the block stops the loop. If nothing matches, only the
                // trailing blank row is added.
                foreach (var ri in pickReceipt.RequiredItems)
                {
                    if (ri.U_LineNum == rlLineNum)
                    {
                        // The bin check runs once per required item, since every picked line under
                        // it uses the same destination warehouse.
                        bool checkBinEbabledWarehouse = CylaLia.Core.DI.Tools.ItemUtils.CkeckBinEbabledWarehouse("", ri.U_DstWhsCode);
                        
                        var picked = pickReceipt.PickedItems.Where(rel => rel.U_ReqItmLn == ri.U_LineNum).ToList();
                        // Revision names are loaded once for the distinct item/revision pairs.
                        // Each row then looks up its name in that result instead of querying per
                        // row.
                        var RevisionNames = API.Tools.ItemUtils.GetRevisionNames(picked.Select(x => Tuple.Create(x.U_ItemCode, x.U_Revision)).Distinct());

                        foreach (var item in picked)
                        {
                            // Picked lines without a batch number get no grid row, but they are
                            // still counted in the Created total further down.
                            if (!string.IsNullOrEmpty(item.U_BnDistNumber))
                            {
                                
                                bool IsReceipted = item.U_Receipted == "Y";
                                batchesTable.Rows.Add();
                                // The new row is always the last one, so its index is Count - 1.
                                // For example, the third added row has index 2.
                                int row = batchesTable.Rows.Count - 1;
                                batchesTable.SetValue("Batch", row, item.U_BnDistNumber);
                                batchesTable.SetValue("Receipted", row, item.U_Receipted);
                                batchesTable.SetValue("SuppBatch", row, item.U_SupNumber);
                                batchesTable.SetValue("BatchQty", row, item.U_Quantity);
                                // In a bin-enabled warehouse this sums the bin allocations linked
                                // to the picked line. For example, allocations of 2 and 3 give 5,
                                // which is converted to text. Otherwise the cell is set to an
                                // empty string.
                                batchesTable.SetValue("BinQty", row,
                                    checkBinEbabledWarehouse
                                        ? DoubleConverter.Converter.Convert(pickReceipt.BinAllocations.Where(ba => ba.U_SnAndBnLine == item.U_LineNum).Sum(b => b.U_Quantity))
                                        : "");
                                batchesTable.SetValue("Attr1", row, item.U_BnMnfSerial);
                                batchesTable.SetValue("Attr2", row, item.U_BnLotNumber);
                                batchesTable.SetValue("RevCode", row, item.U_Revision);
                                batchesTable.SetValue("RevName", row, API.Tools.ItemUtils.GetRevisionName(RevisionNames, item.U_ItemCode, item.U_Revision));
                                // DateTime.MinValue means no date. The cell is then left at its
                                // default instead of showing that minimum value, and the same rule
                                // applies to each date field below.
                                if (item.U_BnExpDate != DateTime.MinValue)
                                {
                                    batchesTable.SetValue("ExpDate", row, item.U_BnExpDate);
                                }

                                if (item.U_BnMnfDate != DateTime.MinValue)
                                {
                                    batchesTable.SetValue("ManDate", row, item.U_BnMnfDate);
                                }

                                if (item.U_BnInDate != DateTime.MinValue)
                                {
                                    batchesTable.SetValue("RecDate", row, item.U_BnInDate);
                                }

                                batchesTable.SetValue("Location", row, item.U_Location);
                                batchesTable.SetValue("Details", row, item.U_BnNotes);

                                if (item.U_BnConsDate != DateTime.MinValue)
                                {
                                    batchesTable.SetValue("ConsDat", row, item.U_BnConsDate);
                                }

                                if (item.U_BnWExpDate != DateTime.MinValue)
                                {
                                    batchesTable.SetValue("WExpDat", row, item.U_BnWExpDate);
                                }

                                if (item.U_BnWConsDate != DateTime.MinValue)
                                {
                                    batchesTable.SetValue("WConsDat", row, item.U_BnWConsDate);
                                }

                                if (item.U_BnInspDate != DateTime.MinValue)
                                {
                                    batchesTable.SetValue("InspDat", row, item.U_BnInspDate);
                                }

                                if (item.U_BnLInspDate != DateTime.MinValue)
                                {
                                    batchesTable.SetValue("LInspDat", row, item.U_BnLInspDate);
                                }

                                if (item.U_BnNInspDate != DateTime.MinValue)
                                {
                                    batchesTable.SetValue("NInspDat", row, item.U_BnNInspDate);
                                }

                                batchesTable.SetValue("Status", row, BatchStatusConverter.ConvertToString(item.U_BnStatus));
                                batchesTable.SetValue("QCStatus", row, QCStatusConverter.Convert(item.U_BnQCStatus));
                                batchesTable.SetValue("Remarks", row, item.U_Remarks);
                                if (item.U_BestBefDate != DateTime.MinValue)
                                {
                                    batchesTable.SetValue("BestBefDate", row, item.U_BestBefDate);
                                }

                                batchesTable.SetValue("Origin", row, item.U_Origin);
                                batchesTable.SetValue("LineNum", row, item.U_LineNum);

                                // User-defined field values are copied into columns of the same
                                // name. Any field whose SetValue call throws, such as one with no
                                // matching column, is skipped so the rest of the row still fills.
                                var udfItems = item.UDFItems.getUDFNames();
                                foreach (var udfItem in udfItems)
                                {
                                    try
                                    {
                                        batchesTable.SetValue(udfItem, row, item.UDFItems.Item(udfItem).Value);
                                    }
                                    catch
                                    {
                                        //ignored
                                    }
                                }

                                // The matrix is flushed to its data source before the copy, so the
                                // genFrm table holds the values currently shown in the matrix.
                                if (genFrm != null)
                                {
                                    ((Matrix)genFrm.Items.Item("AdditAttr").Specific).FlushToDataSource();
                                    DataTable genTable = genFrm.DataSources.DataTables.Item("AdditAttr");

                                    TransferAdditionalAttrToBatchesSetup(genFrm, batchesTable, row, genTable);
                                }

                                // The grid settings use a row position one higher than the data
                                // table index, so table row 0 is grid row 1. Receipted batches are
                                // locked, and the same two columns stay read-only on every row.
                                commonSetting.SetRowEditable(row + 1, !IsReceipted);
                                commonSetting.SetCellEditable(row + 1, 4, false);
                                commonSetting.SetCellEditable(row + 1, 8, false);

                            }
                        }

                        UserDataSource SumOfCreated = frm.DataSources.UserDataSources.Item("Created");
                        // This counts every picked line for the item, including those skipped
                        // above for having no batch number.
                        int createdPosition = picked.Count();
                        SumOfCreated.ValueEx = createdPosition.ToString();

                        double sum = 0;
                        if (picked.Any())
                            sum = picked.Sum(p => p.U_Quantity);
                        // Invariant culture keeps the decimal point fixed, so a total of 12.5 is
                        // always written as "12.5" whatever the user's locale.
                        frm.DataSources.UserDataSources.Item("Quantity").ValueEx = sum.ToString(CultureInfo.InvariantCulture);

                        break;
                    }
                }

                // A blank row is appended even when no required item matched. Its LineNum of -1
                // matches no picked line's U_LineNum.
                batchesTable.Rows.Add();
                batchesTable.SetValue("LineNum", batchesTable.Rows.Count - 1, (-1));

                // After the append, the grid's row count is the 1-based position of that blank
                // row, so it is made editable except for the same two locked columns.
                commonSetting.SetRowEditable(grdBatches.Rows.Count, true);
                commonSetting.SetCellEditable((grdBatches.Rows.Count), 4, false);
                commonSetting.SetCellEditable((grdBatches.Rows.Count), 8, false);

                var columns = grdBatches.Columns;
                var rowsHeader = columns.Item("RowsHeader");

                // The row header column stays read-only so the "#" numbering can't be edited.
                rowsHeader.Editable = false;
                Memory.ReleaseComObject(rowsHeader);
                Memory.ReleaseComObject(columns);
            }
            finally
            {
                frm.Freeze(false);
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(grdBatches);
                Memory.ReleaseComObject(batchesTable);
                Memory.ReleaseComObject(oItemsTable);
            }
        }
    }
}
