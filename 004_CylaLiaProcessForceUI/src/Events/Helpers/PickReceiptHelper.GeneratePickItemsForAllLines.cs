/*
 * Fills the pick receipt's picked items for each row of the required-items matrix by generating
 * batch or serial numbers wherever a required line's picked quantity disagrees with what is
 * already recorded. Each row index is used as the current line of RequiredItems. Its picked
 * quantity is compared with the unreceipted picked rows and, for bin-enabled warehouses and items
 * of manage type "N", with the matching bin allocations. By manage type, it then tops up or
 * creates a batch row ("B") or appends one row per generated serial ("S"). Missing templates or
 * classifications are collected per row and reported on the status bar after the form is thawed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.API.Generators.SerialNumberGenerator;
using CylaLia.ProcessForce.API.Queries;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class PickReceiptHelper
    {
        /// <summary>
        /// When freezed is true the caller has already frozen the form and this method neither
        /// freezes nor unfreezes it. Returns false only when at least one row hit a missing
        /// classification.
        /// </summary>
        public static bool GeneratePickItemsForAllLines(SAPbouiCOM.Form frm, IPickReceipt pOrder, bool freezed = false)
        {
            // result holds the same reference as pOrder, so every line and row change below is
            // made on the caller's document.
            var result = pOrder;

            // Paired with the check in the finally block, so the form is thawed only when it was
            // frozen here.
            if (!freezed)
            {
                frm.Freeze(true);
            }

            // Collects zero-based matrix row indexes whose classification was not found; they feed
            // the final warning and the return value.
            var brokenClasificationList = new List<int>();
            bool isTemplateException = false;
            bool isSGException = false;
            // The matrix supplies only the row count; all data are read from and written to
            // RequiredItems at the same index.
            Matrix matrix = frm.Items.Item("preRqIMtx").Specific as Matrix;
            try
            {
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MassPickLineGeneration"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_None);
                for (int i = 0; i < matrix.RowCount; i++)
                {
                    // Only the two batch exceptions caught below skip a single row; any other
                    // exception leaves the loop and reaches the outer catch.
                    try
                    {
                        result.RequiredItems.SetCurrentLine(i);
                        // The returned code is compared below with "B", "S" and "N".
                        var itemManageType = ItemUtils.GetItemManageType(string.Empty, result.RequiredItems.U_ItemCode);
                        var isWarehouseBinManaged = ItemUtils.CkeckBinEbabledWarehouse(string.Empty, result.RequiredItems.U_DstWhsCode);

                        // A line needs work when its picked quantity differs from the sum of its
                        // picked rows not marked "Y" as receipted. Example: picked 10, unreceipted
                        // rows 4 and 3, plus a receipted row of 5, gives 7 ≠ 10. For bin-enabled
                        // warehouses with "N" items, it also needs work when the total of bin
                        // allocations tied to any of the line's picked rows differs.
                        if ((decimal)result.RequiredItems.U_PickedQty != result.PickedItems.Where(a => (a.U_ReqItmLn == result.RequiredItems.U_LineNum) && !a.U_Receipted.Equals("Y", StringComparison.InvariantCultureIgnoreCase)).Sum(b => (decimal)b.U_Quantity) ||
                            isWarehouseBinManaged && itemManageType.Equals("N", StringComparison.InvariantCultureIgnoreCase) && (decimal)result.RequiredItems.U_PickedQty != result.BinAllocations.Where(x => { return result.PickedItems.Where(q => q.U_ReqItmLn == result.RequiredItems.U_LineNum).Select(w => w.U_LineNum).Contains(x.U_SnAndBnLine); }).Sum(z => (decimal)z.U_Quantity))
                        {
                            if (itemManageType == "N")
                            {
                                double p = result.RequiredItems.U_PickedQty;
                                result.RequiredItems.U_PickedQty = 0;
                                result.RequiredItems.U_PickedQty = p;
                            }
                            // Because && binds tighter than ||, the positive-quantity guard
                            // applies only to the first comparison. Generation happens only when
                            // picked rows fall short, or on the bin mismatch. Example: picked 5
                            // against 8 already on rows generates nothing, though bin allocations
                            // and price are still refreshed below.
                            if (result.RequiredItems.U_PickedQty > 0 &&
                              (decimal)result.RequiredItems.U_PickedQty > result.PickedItems.Where(a => a.U_ReqItmLn == result.RequiredItems.U_LineNum && !a.U_Receipted.Equals("Y", StringComparison.InvariantCultureIgnoreCase)).Sum(b => (decimal)b.U_Quantity) ||
                              isWarehouseBinManaged && itemManageType.Equals("N", StringComparison.InvariantCultureIgnoreCase) && (decimal)result.RequiredItems.U_PickedQty != result.BinAllocations.Where(x => result.PickedItems.Where(q => q.U_ReqItmLn == result.RequiredItems.U_LineNum).Select(w => w.U_LineNum).Contains(x.U_SnAndBnLine)).Sum(z => (decimal)z.U_Quantity))
                            {
                                // Manage types other than "B" and "S" generate no rows but still
                                // get the default bin allocation.
                                switch (itemManageType)
                                {
                                    case "B":
                                        {
                                            // The base document's DocNum is looked up by the
                                            // line's U_BaseEntry and passed on to the generator as
                                            // text.
                                            var docNum = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocNum", "DocEntry", result.RequiredItems.U_BaseEntry);
                                            var baseDocNum = docNum.ToString();
                                            var batch_colNum = string.Empty;
                                            var batch_itemCode = result.RequiredItems.U_ItemCode;
                                            var batch_itemClassification = result.RequiredItems.U_Classification;
                                            var batch_DocRef = result.RequiredItems.U_RevisionCode;
                                            var batch_WhsCode = string.Empty;
                                            var batch_emp = false;
                                            var batch_baseDocNum = baseDocNum;
                                            var batch_selDocNum = result.DocNum.ToString();
                                            // The generator's result r supplies the batch number
                                            // and all batch attributes copied onto the picked row
                                            // below.
                                            var r = BatchNumberGenerator.GenerateBatch(batch_colNum, batch_itemCode, batch_itemClassification, batch_DocRef, batch_WhsCode, batch_emp, batch_baseDocNum, batch_selDocNum);

                                            var generationSettings = Query.SystemQueries.GetBatchGenerationSettingsForItem(string.Empty, result.RequiredItems.U_ItemCode);

                                            // Only a warning; the row is still filled, with the
                                            // empty batch number.
                                            if (result.RequiredItems.U_BaseRef == "HR" && generationSettings.Fields.Item("U_BatchCreate").Value == "Y" && String.IsNullOrEmpty(r.DistNumber))
                                            {
                                                ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_BatchNumerIsNullAndOptionIsChecked"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning, "", "", "", 0);
                                            }

                                            // If an unreceipted row of this line already carries
                                            // the generated batch number, its quantity is
                                            // increased instead of adding a row.
                                            var valueAddedAssignToBatch = false;
                                            if (result.PickedItems.Any(x => x.U_BnDistNumber == r.DistNumber && x.U_Receipted != "Y" && x.U_ReqItmLn == result.RequiredItems.U_LineNum))
                                            {
                                                for (int iternal = 0; iternal < result.PickedItems.Count; iternal++)
                                                {
                                                    result.PickedItems.SetCurrentLine(iternal);
                                                    if (result.PickedItems.U_BnDistNumber == r.DistNumber && result.PickedItems.U_Receipted != "Y" && result.PickedItems.U_ReqItmLn == result.RequiredItems.U_LineNum)
                                                    {
                                                        // Adds only the shortfall. Example: picked 10, a
                                                        // same-batch row of 6 and another row of 1 give a
                                                        // sum of 7, so the matched row grows by 3 to 9, and
                                                        // the line totals 10.
                                                        result.PickedItems.U_Quantity += result.RequiredItems.U_PickedQty - result.PickedItems.Where(x => x.U_ReqItmLn == result.RequiredItems.U_LineNum && !x.U_Receipted.Equals("Y", StringComparison.InvariantCultureIgnoreCase)).Sum(z => z.U_Quantity);
                                                        valueAddedAssignToBatch = true;
                                                        break;
                                                    }
                                                }
                                                // Leaves the cursor on the last row after the scan.
                                                result.PickedItems.SetCurrentLine(result.PickedItems.Count - 1);
                                            }

                                            if (!valueAddedAssignToBatch)
                                            {
                                                // A new row is added only when the last row is
                                                // already filled; otherwise the last row is written
                                                // over.
                                                result.PickedItems.SetCurrentLine(result.PickedItems.Count - 1);
                                                if ((result.PickedItems as PickReceiptPickedItems).IsRowFilled())
                                                {
                                                    result.PickedItems.Add();
                                                }

                                                result.PickedItems.U_BnDistNumber = r.DistNumber;
                                                result.PickedItems.U_SupNumber = r.SuppNumber;
                                                result.PickedItems.U_BnQCStatus = r.QCStatus;
                                                result.PickedItems.U_BnStatus = r.Status;
                                                result.PickedItems.U_BnMnfDate = r.ManufacturingDate;
                                                result.PickedItems.U_BnInDate = r.AdmissionDate;
                                                result.PickedItems.U_BnExpDate = r.ExpiryDate;
                                                result.PickedItems.U_BnExpTime = r.ExpiryDate;
                                                result.PickedItems.U_BnConsDate = r.ConsumeDate;
                                                result.PickedItems.U_BnInspDate = r.InspectionDate;
                                                result.PickedItems.U_BnLInspDate = r.LastInspectionDate;
                                                result.PickedItems.U_BnNInspDate = r.NextInspectionDate;
                                                result.PickedItems.U_BnWConsDate = r.WarningConsumeDate;
                                                result.PickedItems.U_BnWExpDate = r.WarningExpiryDate;
                                                result.PickedItems.U_Origin = r.Origin;
                                                result.PickedItems.U_BestBefDate = r.BestBeforeDate;
                                                result.PickedItems.U_ItemCode = result.RequiredItems.U_ItemCode;
                                                result.PickedItems.U_Revision = result.RequiredItems.U_RevisionCode;
                                                // The shortfall is computed before U_ReqItmLn is
                                                // assigned to this row two lines later.
                                                result.PickedItems.U_Quantity = result.RequiredItems.U_PickedQty - result.PickedItems.Where(x => x.U_ReqItmLn == result.RequiredItems.U_LineNum && !x.U_Receipted.Equals("Y", StringComparison.InvariantCultureIgnoreCase)).Sum(z => z.U_Quantity);
                                                // Marking "N" lets the unreceipted sums above and in
                                                // later passes count this row.
                                                result.PickedItems.U_Receipted = "N";
                                                result.PickedItems.U_ReqItmLn = result.RequiredItems.U_LineNum;
                                            }
                                        }
                                        break;
                                    case "S":
                                        // The cast truncates fractions, so 3.7 becomes 3, and this
                                        // truncated value is written back to the line further
                                        // down.
                                        int requiredQuantity = (int)result.RequiredItems.U_PickedQty;
                                        var sriQty = requiredQuantity;
                                        var uniqSriAttr = 0;
                                        // TryParse leaves uniqSriAttr at 0 when the setting is not
                                        // a number; the value tunes the emptiness check below.
                                        int.TryParse(QueryManager.ExecuteSimpleQuery<string>("", "OADM", "SriUniqFld"), out uniqSriAttr);

                                        //Check already inserted number of serial numbers and subtract to required field
                                        foreach (var item in result.PickedItems.Where(pi => pi.U_ReqItmLn == result.RequiredItems.U_LineNum))
                                        {
                                            // Each unreceipted, non-empty serial row already on
                                            // this line lowers the count to generate. Example:
                                            // picked 5 with 2 such rows generates 3.
                                            if (item.U_Receipted != "Y" && !CheckIfConcreteRowIsEmptyConsideringOptionInGeneralSettings(item, false, uniqSriAttr))
                                            {
                                                sriQty--;
                                            }
                                        }

                                        result.RequiredItems.U_PickedQty = requiredQuantity;

                                        // When existing rows already cover the quantity, sriQty is
                                        // zero or negative and nothing is generated.
                                        if (sriQty > 0)
                                        {
                                            var progressBar = new CylaLia.Core.UI.ProgressBars.ProgressBarManager(ConnectionHolder.Application, String.Format(Translation.GetTranslatedMessage("DORBEFEN_GeneratingSerials"), 0, sriQty), sriQty);
                                            try
                                            {
                                                // Starting on the last row lets the IsRowFilled
                                                // check below reuse an empty trailing row for the
                                                // first serial.
                                                result.PickedItems.SetCurrentLine(result.PickedItems.Count - 1);
                                                var baseDocNum = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocNum", "DocEntry", result.RequiredItems.U_BaseEntry);
                                                var serial_baseDocNum = baseDocNum.ToString();
                                                var serial_colNum = string.Empty;
                                                var serial_itemCode = result.RequiredItems.U_ItemCode;
                                                var serial_itemClassification = result.RequiredItems.U_Classification;
                                                var serial_sriQty = sriQty;
                                                var serial_selDocNum = result.DocNum.ToString();
                                                var serials = SerialNumberGenerator.GenerateSerials(serial_colNum, serial_itemCode, serial_itemClassification, serial_sriQty, out int outProvidedQuantity, out int outGeneratedQuantity, out int outQuantityToGenerate, serial_baseDocNum, serial_selDocNum);

                                                int progress = 1;
                                                // The bar advances about ten times. Example: 25
                                                // serials give a portion of 2, so it updates at 2,
                                                // 4, 6 and so on; under 10 serials the portion is
                                                // clamped to 1, updating on every serial.
                                                int progressPortion = sriQty / 10;
                                                progressPortion = progressPortion < 1 ? 1 : progressPortion;
                                                foreach (var itemSerial in serials)
                                                {
                                                    // For long runs, pending timer messages are removed
                                                    // every 500 serials.
                                                    if (progress % 500 == 0)
                                                    {
                                                        ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                                                    }

                                                    // Each serial gets its own row of quantity 1, added
                                                    // whenever the current row is already filled.
                                                    if (((PickReceiptPickedItems)result.PickedItems).IsRowFilled())
                                                    {
                                                        result.PickedItems.Add();
                                                    }

                                                    result.PickedItems.U_ItemCode = result.RequiredItems.U_ItemCode;
                                                    result.PickedItems.U_Revision = result.RequiredItems.U_RevisionCode;
                                                    result.PickedItems.U_Quantity = 1;
                                                    result.PickedItems.U_SnLotNumber = itemSerial.LotNumber;
                                                    result.PickedItems.U_SnMnfNumber = itemSerial.ManufacturingSerialNumber;
                                                    result.PickedItems.U_SnDistNumber = itemSerial.SerialNumber;
                                                    result.PickedItems.U_ReqItmLn = result.RequiredItems.U_LineNum;

                                                    if (progress % progressPortion == 0)
                                                    {
                                                        progressBar.SetText(String.Format(Translation.GetTranslatedMessage("DORBEFEN_GeneratingSerials"), progress, sriQty));
                                                        progressBar.NextPosition();
                                                    }
                                                    progress++;
                                                }
                                            }
                                            finally
                                            {
                                                // Stops and disposes the bar even when generation
                                                // throws.
                                                if (progressBar != null)
                                                {
                                                    progressBar.Stop();
                                                    progressBar.Dispose();
                                                }
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                // Only lines that passed the generation check get a default bin
                                // allocation; bin allocations and price are refreshed for every
                                // line that passed the first check.
                                result.RequiredItems.CreateDefaultBinAllocation();
                            }
                            (result.RequiredItems as PickReceiptRequiredItems).SetBinAllocations();
                            (result.RequiredItems as PickReceiptRequiredItems).UpdateReciptPrice();
                        }
                    }
                    catch (API.Generators.BatchTemplateNotFoundException)
                    {
                        // The warning is shown once at the end, however many rows lack a template;
                        // processing moves on to the next row.
                        isTemplateException = true;
                        continue;
                    }
                    catch (API.Generators.BatchGenaratorClassificationNotFoundException)
                    {
                        // Stores the zero-based row index for the final warning and makes the
                        // method return false.
                        brokenClasificationList.Add(i);
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only an inner exception of exactly this type is recognised. It ends the loop, so
                // later rows stay unprocessed, but it does not change the return value. Every
                // other exception is rethrown wrapped, with its message kept.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(API.Generators.SerialGeneratorTemplateDoesntFillSettingsOptionException))
                {
                    isSGException = true;
                }
                else
                {
                    throw new API.Assigners.Base.OperationFailedException(ex.Message, ex);
                }
            }
            finally
            {
                // Runs before any wrapped exception leaves the method, so the form is not left
                // frozen.
                if (!freezed)
                {
                    frm.Freeze(false);
                }

                if (isTemplateException)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OpeningSelectorButThereIsNoTemplateException"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }

                if (isSGException)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_SerialGeneratorTemplateDoesntFillSettingsOption"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }

                if (brokenClasificationList.Count > 0)
                {
                    // Row indexes are joined with spaces; rows 0 and 3 give "0 3".
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MassPickLineGenerationError", string.Join(" ", brokenClasificationList)), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
            }

            // Missing templates and serial template settings only warn; just classification errors
            // make this false.
            return brokenClasificationList.Count <= 0;
        }
    }
}
