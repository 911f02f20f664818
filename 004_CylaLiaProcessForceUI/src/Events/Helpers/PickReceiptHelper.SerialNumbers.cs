/*
 * Fills a pick receipt's picked-item rows with serial numbers, either generated for serial-managed
 * required items or taken from the serials grid for one selected picked-items row. Both methods
 * work on the receipt object stored for the form under "pOrderUdo", so that resource must be
 * registered for the form before either runs. Generation writes new picked rows and then passes
 * them to CopyPickItemsToSerialCreatorForm. Saving matches one required line's unreceipted picked
 * rows to the grid: it deletes surplus rows from the end, reuses the remaining rows in order and
 * appends any still missing.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.StoredProcedure;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.API.Generators.SerialNumberGenerator;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.CostAccounting.CostRolling;
using CylaLia.ProcessForce.UI.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class PickReceiptHelper
    {
        /// <summary>
        /// Generates serials only for required items whose manage type is "S" and whose filled
        /// picked rows number fewer than the whole part of U_PickedQty.
        /// </summary>
        public static void GenerateSerialNumbers(Form frm)
        {
            // Freezing stops the form from redrawing for every row written, and the finally block
            // unfreezes it even when generation throws.
            frm.Freeze(true);
            try
            {
                var pReceipt = (IPickReceipt)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                var serialGenerated = false;

                var pickedItems = pReceipt.PickedItems;
                foreach (var ri in pReceipt.RequiredItems)
                    if (!string.IsNullOrEmpty(ri.U_ItemCode) && ItemUtils.GetItemManageType(string.Empty, ri.U_ItemCode) == "S")
                    {
                        // Only filled rows are counted, so a blank trailing row linked to this
                        // line does not count as a picked serial.
                        var pickedQuantity = pickedItems.Where(pi => pi.U_ReqItmLn == ri.U_LineNum && ((PickReceiptPickedItems)pi).IsRowFilled()).Count();
                        // The cast drops any fraction, so 3.7 gives 3.
                        var requiredQuantity = (int)ri.U_PickedQty;
                        if (pickedQuantity < requiredQuantity)
                        {
                            // Pointing at the last row lets the loop reuse it when it is empty,
                            // and otherwise Add appends after it.
                            pickedItems.SetCurrentLine(pickedItems.Count - 1);
                            var count = 0;
                            var mnfSerialCount = 0;
                            var mnfLotCount = 0;
                            // The full requiredQuantity is passed as the number to generate, and
                            // the out counters are not read afterwards.
                            var serials = SerialNumberGenerator.GenerateSerials(string.Empty, ri.U_ItemCode, ri.U_Classification,
                                requiredQuantity, out count, out mnfSerialCount, out mnfLotCount, "", "");
                            foreach (var serial in serials)
                            {
                                // The first serial can land in an empty current row, and each
                                // later serial finds the row just written filled, so a new row is
                                // added.
                                if (((PickReceiptPickedItems)pickedItems).IsRowFilled())
                                    pickedItems.Add();

                                pickedItems.U_ItemCode = ri.U_ItemCode;
                                pickedItems.U_Revision = ri.U_RevisionCode;
                                pickedItems.U_Quantity = (double)1;
                                pickedItems.U_SnLotNumber = serial.LotNumber;
                                pickedItems.U_SnMnfNumber = serial.ManufacturingSerialNumber;
                                pickedItems.U_SnDistNumber = serial.SerialNumber;
                                pickedItems.U_ReqItmLn = ri.U_LineNum;
                            }
                            // serialGenerated stays false when no item needed serials or the
                            // generator returned none, and then the form mode and status bar are
                            // left alone.
                            if (serials.Count > 0)
                                serialGenerated = true;
                        }
                    }

                // Runs whether or not anything was generated, starting at index 0.
                CopyPickItemsToSerialCreatorForm(frm, pReceipt, 0);

                if (serialGenerated)
                {
                    // Switching to update mode flags the form as having unsaved changes.
                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Pick_SerialsGenerated"), BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Success);
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public static void SaveSerialsForSelectedRow(Form form, int selectedRow)
        {
            // In OK mode nothing has been edited, so the grid is not written back.
            if (form.Mode == BoFormMode.fm_OK_MODE) return;

            var dtPickedItems = form.DataSources.DataTables.Item("dtPickItms");
            var dtSerials = form.DataSources.DataTables.Item("dtSerials");
            // The LineNum of the selected grid row decides which required item's serials are
            // saved.
            var lineNumber = (int)dtPickedItems.GetValue("LineNum", selectedRow);

            var count = 0;
            var pReceipt = (IPickReceipt)FormDataHolder.GetResource(form.UniqueID, "pOrderUdo");
            foreach (var requiredItem in pReceipt.RequiredItems)
                if (!string.IsNullOrEmpty(requiredItem.U_ItemCode) && requiredItem.U_LineNum == lineNumber)
                {
                    // receiptedItems holds every picked row for this line, and receiptedCount
                    // counts those already marked "Y", which are never deleted or overwritten
                    // below.
                    var receiptedItems = pReceipt.PickedItems.Where(pi => pi.U_ReqItmLn == requiredItem.U_LineNum).ToList();
                    var receiptedCount = receiptedItems.Where(pi => pi.U_ReqItmLn == requiredItem.U_LineNum && pi.U_Receipted == "Y").Count();
                    var rowsAdded = 0;
                    var count1 = dtSerials.Rows.Count;
                    for (var index = 0; index < count1; ++index)
                        if(SerialNumberIsRowFilledAndNotReceipted(dtSerials,index))
                            ++rowsAdded;

                    // none is the number of unreceipted rows beyond the filled grid rows. With 5
                    // linked rows, 1 of them receipted, and 2 filled grid rows, 5 - 1 - 2 = 2 rows
                    // are dropped.
                    var none =
                        receiptedItems.Count -
                        receiptedCount - rowsAdded;
                    // Indexes are collected from the end and deleted highest first, so each
                    // deletion leaves earlier positions valid and the last unreceipted rows for
                    // this line are the ones removed.
                    if (none > 0)
                        pReceipt.PickedItems
                            .Select((p, i) => new
                            {
                                Item = p,
                                Index = i
                            })
                            .OrderByDescending(t => t.Index)
                            .Where(pi => pi.Item.U_ReqItmLn == requiredItem.U_LineNum && pi.Item.U_Receipted != "Y")
                            .Select(t => t.Index)
                            .Take(none)
                            .ToList()
                            .ForEach(p => pReceipt.PickedItems.DelRowAtPos(p));

                    // The query is deferred: it is counted once here and enumerated again at each
                    // Skip, so filled grid rows map in order onto the surviving unreceipted rows.
                    var recordsToUpdate =
                        pReceipt.PickedItems.Where(pi => pi.U_ReqItmLn == requiredItem.U_LineNum && pi.U_Receipted != "Y");
                    var recordsToUpdateCount = recordsToUpdate.Count();
                    var addedRecords = 0;
                    for (var index = 0; index < count1; ++index)
                    {
                        IPickReceiptPickedItems pickedItem;

                        if (!SerialNumberIsRowFilledAndNotReceipted(dtSerials,index)) continue;

                        // Once every existing unreceipted row has been used, the remaining grid
                        // rows go into appended rows.
                        if (addedRecords < recordsToUpdateCount)
                            pickedItem = recordsToUpdate.Skip(addedRecords).Take(1).FirstOrDefault();
                        else
                        {
                            // An empty last row is reused instead of adding a new one, so no blank
                            // line is left behind. A receipt with no picked rows yet gets its first one.
                            if (!pReceipt.PickedItems.Any() || (pReceipt.PickedItems.Last() as PickReceiptPickedItems).IsRowFilled())
                                pReceipt.PickedItems.Add();

                            pickedItem = pReceipt.PickedItems.Last();
                            pickedItem.U_ItemCode = requiredItem.U_ItemCode;
                            pickedItem.U_ReqItmLn = requiredItem.U_LineNum;
                            pickedItem.U_Quantity = (double)1;
                        }

                        addedRecords++;

                        SetValuesForSerialNumber(pickedItem, dtSerials, index, pReceipt);
                        // count only includes rows that end up with at least one of a lot,
                        // distribution or manufacturer serial number.
                        if (!string.IsNullOrEmpty(pickedItem.U_SnLotNumber) || !string.IsNullOrEmpty(pickedItem.U_SnDistNumber) || !string.IsNullOrEmpty(pickedItem.U_SnMnfNumber))
                            ++count;

                        // Called after each saved grid row, not once at the end.
                        UpdatePickedQuantityForRow(form, selectedRow);
                    }

                    // A picked quantity that is already set is kept, and only a zero is replaced
                    // by the number of serial rows saved.
                    if (requiredItem.U_PickedQty == (double)0)
                        requiredItem.U_PickedQty = (double)count;
                    // Only the first required item with a matching line is processed.
                    break;
                }

            // CreatedQty is set to 0 when no required item matches the line.
            dtPickedItems.SetValue("CreatedQty", selectedRow, count);
            // Both data tables obtained above are released here as COM objects.
            Memory.ReleaseComObject(dtSerials);
            Memory.ReleaseComObject(dtPickedItems);
        }
    }
}
