/*
 * Removes picked serial and batch rows from a pick receipt document stored in the form's resources
 * under "pOrderUdo", keeping the form grids and the document's PickedItems collection in step.
 * DeleteSerialRow uses the row selected in the items grid to find the item line, then reads
 * SriUniqFld from OADM to decide which serial column identifies the PickedItems rows to delete.
 * DeleteBatchRow removes the picked item whose U_LineNum matches the batch row. Both methods then
 * remove the grid row and switch the form to update mode so the change can be saved.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Documents.PickReceipt;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal partial class PickReceiptHelper
    {
        public static void DeleteSerialRow(Form frm, int rowIdx)
        {
            Grid grdBatches = frm.Items.Item("grdItms").Specific;
            DataTable dtBatches = grdBatches.DataTable;

            Grid grdSerials = frm.Items.Item("grdSerials").Specific;
            DataTable dtSerials = grdSerials.DataTable;
            // If no items-grid row is selected, nothing happens, and the serial grid row is not
            // removed either.
            if (grdBatches.Rows.SelectedRows != null && grdBatches.Rows.SelectedRows.Count > 0)
            {
                // The selected row is a grid row, so it is mapped to its DataTable row index
                // before LineNum is read.
                int idx = grdBatches.GetDataTableRowIndex(grdBatches.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder));
                int itemLineNum = dtBatches.GetValue("LineNum", idx);

                IPickReceipt pickReceipt = (IPickReceipt)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                // Only line numbers found among the required items lead to any deletion.
                if (pickReceipt.RequiredItems.Any(x => x.U_LineNum == itemLineNum))
                {
                    // pickedItem can be null here; each helper then returns false, and only the
                    // grid row at rowIdx is removed.
                    var pickedItem = pickReceipt.PickedItems.Where(pi => pi.U_ReqItmLn == itemLineNum).FirstOrDefault();
                    string sriUniqFld = QueryManager.ExecuteSimpleQuery<string>("", "OADM", "SriUniqFld");
                    int sriUniqFldValue = 0;
                    // A value that fails to parse leaves 0, which falls through to the default
                    // case.
                    int.TryParse(sriUniqFld, out sriUniqFldValue);
                    switch (sriUniqFldValue)
                    {
                        case 2:
                            {
                                DeleteByManufacOrd(rowIdx, dtSerials, pickReceipt, pickedItem);
                                break;
                            }
                        case 3:
                            {
                                DeleteByIntSerial(rowIdx, dtSerials, pickReceipt, pickedItem);
                                break;
                            }
                        case 4:
                            {
                                DeleteByBatchId(rowIdx, dtSerials, pickReceipt, pickedItem);
                                break;
                            }
                        default:
                            {
                                // Tries manufacturer serial, then internal serial, then batch id,
                                // stopping at the first helper that deletes at least one row; an
                                // empty column or no match moves on to the next.
                                if (!DeleteByManufacOrd(rowIdx, dtSerials, pickReceipt, pickedItem))
                                    if (!DeleteByIntSerial(rowIdx, dtSerials, pickReceipt, pickedItem))
                                        DeleteByBatchId(rowIdx, dtSerials, pickReceipt, pickedItem);
                                break;
                            }
                    }
                    // The serial grid row is removed whether or not any PickedItems row matched.
                    dtSerials.Rows.Remove(rowIdx);
                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        private static bool DeleteByBatchId(int rowIdx, DataTable dtSerials, IPickReceipt pOrder, IPickReceiptPickedItems pickedItem)
        {
            string batchId = dtSerials.GetValue("BatchId", rowIdx);
            if (!string.IsNullOrEmpty(batchId) && pickedItem != null)
            {
                int reqItmLn = pickedItem.U_ReqItmLn;
                // Matching positions are sorted from highest to lowest so each deletion leaves the
                // lower positions still to be deleted valid. For example, with matches at 1 and 4,
                // deleting 4 first leaves row 1 where it was.
                var lstIdxes = pOrder.PickedItems.Select((p, i) => new { p, i }).Where(t => t.p.U_SnLotNumber == batchId && t.p.U_ReqItmLn == reqItmLn).OrderByDescending(t => t.i);
                if (lstIdxes.Count() > 0)
                {
                    // ToList collects the positions before any deletion, so the lazy query is not
                    // re-evaluated while PickedItems changes.
                    lstIdxes.Select(i => i.i).ToList().ForEach(i => pOrder.PickedItems.DelRowAtPos(i));
                    return true;
                }
            }
            return false;
        }

        private static bool DeleteByIntSerial(int rowIdx, DataTable dtSerials, IPickReceipt pOrder, IPickReceiptPickedItems pickedItem)
        {
            string intSerial = dtSerials.GetValue("IntSerial", rowIdx);
            if (!string.IsNullOrEmpty(intSerial) && pickedItem != null)
            {
                int reqItmLn = pickedItem.U_ReqItmLn;
                var lstIdxes = pOrder.PickedItems.Select((p, i) => new { p, i }).Where(t => t.p.U_SnDistNumber == intSerial && t.p.U_ReqItmLn == reqItmLn).OrderByDescending(t => t.i);
                if (lstIdxes.Count() > 0)
                {
                    lstIdxes.Select(i => i.i).ToList().ForEach(i => pOrder.PickedItems.DelRowAtPos(i));
                    return true;
                }
            }
            return false;
        }

        private static bool DeleteByManufacOrd(int rowIdx, DataTable dtSerials, IPickReceipt pOrder, IPickReceiptPickedItems pickedItem)
        {
            string manufacOrd = dtSerials.GetValue("ManSerial", rowIdx);
            if (!string.IsNullOrEmpty(manufacOrd) && pickedItem != null)
            {
                int reqItmLn = pickedItem.U_ReqItmLn;
                var lstIdxes = pOrder.PickedItems.Select((p, i) => new { p, i }).Where(t => t.p.U_SnMnfNumber == manufacOrd && t.p.U_ReqItmLn == reqItmLn).OrderByDescending(t => t.i);
                if (lstIdxes.Count() > 0)
                {
                    lstIdxes.Select(i => i.i).ToList().ForEach(i => pOrder.PickedItems.DelRowAtPos(i));
                    return true;
                }
            }
            return false;
        }

        public static void DeleteBatchRow(Form frm, int rowIdx)
        {
            DataTable dtBatches = frm.DataSources.DataTables.Item("dtBatches");
            int itemLineNum = dtBatches.GetValue("LineNum", rowIdx);
            // A LineNum of -1 on the final row marks the empty entry row, which is kept.
            if (itemLineNum == -1 && rowIdx == dtBatches.Rows.Count - 1) //last row -> no deletion needed
                return;

            // Rows with LineNum -1 elsewhere have no picked item and are only removed from the
            // grid.
            if (itemLineNum > -1)
            {
                IPickReceipt pickReceipt = (IPickReceipt)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                // Scans from the end and deletes only the last-positioned matching picked item,
                // then stops.
                for (var i = pickReceipt.PickedItems.Count - 1; i >= 0; i--)
                {
                    // U_LineNum is read from the current line, so the cursor must be moved to
                    // position i first.
                    pickReceipt.PickedItems.SetCurrentLine(i);
                    if (pickReceipt.PickedItems.U_LineNum == itemLineNum)
                    {
                        pickReceipt.PickedItems.DelRowAtPos(i);
                        break;
                    }
                }
            }
            dtBatches.Rows.Remove(rowIdx);
            frm.Mode = BoFormMode.fm_UPDATE_MODE;
        }
    }
}
