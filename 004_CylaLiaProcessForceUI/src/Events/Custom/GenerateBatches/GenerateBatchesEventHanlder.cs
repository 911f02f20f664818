/*
 * Handles the batch generation dialog that is opened from a parent form. When the generate button
 * is pressed, it checks the quantity and the batch count and splits the quantity over the batches,
 * rounding to the company's quantity decimals. It then gets the batch data from
 * BatchNumberGenerator and writes it back to the parent. When MaxQty is -100 the batches go into
 * the pick receipt document's picked lines. Otherwise they are typed cell by cell into the
 * parent's batch matrix, and the parent's OK button is pressed. A guard flag keyed by the parent's
 * UID is set while the parent is filled, the batch counters are rolled back on failure, and
 * closing the dialog clears the parent's ChildUID link.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.UI.Events.Custom.PickReceiptBatchSelector;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Translations = CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.GenerateBatches
{
    /// <summary>
    /// Events are routed here only for this form type, and HandleEvent below checks the same
    /// FormTypeEx.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_GenBtch")]
    internal class GenerateBatchesEventHanlder : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Once the dialog has closed, the parent's ChildUID is emptied so the parent no longer
        /// points at this form. Any error is swallowed, for example when the parent was already
        /// closed or has no such data source.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var parentUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
                ConnectionHolder.Application.Forms.Item(parentUid).DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Button "28" only closes the dialog. The "18" check below still runs, but it cannot
            // match the same item.
            if (itemEvent.ItemUID == "28") //anuluj
            {
                itemEvent.CurrentForm.Close();
            }
            if (itemEvent.ItemUID == "18") //generuj
            {
                // The "Data" resource stored for this dialog carries the item code,
                // classification, revision, MOR number and pick number used for generation.
                var batches = FormDataHolder.GetResource(FormUID, "Data") as BatchGeneratorMenuEventHandler.BatchGenerateItem;
                var uds = itemEvent.CurrentForm.DataSources.UserDataSources;
                // ValueEx is parsed with the invariant culture, so the decimal separator must be a
                // dot.
                var qty = decimal.Parse(uds.Item("Qty").ValueEx, CultureInfo.InvariantCulture);
                var maxqty = decimal.Parse(uds.Item("MaxQty").ValueEx, CultureInfo.InvariantCulture);

                // A MaxQty of -100 selects the pick receipt path, which has no upper limit. On the
                // matrix path a quantity above MaxQty stops here with an error.
                if (maxqty < qty && maxqty != -100)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchGenQtyToBig"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                // Counter is the number of batches requested. Zero or a negative value is rejected
                // before it is used as a divisor below.
                int counter = int.Parse(uds.Item("Counter").Value, CultureInfo.InvariantCulture);
                var uid = uds.Item("ParentUID").Value.Trim();

                if (counter <= 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CounterMustBePositive"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                // QtyDec is the number of decimals that quantities are rounded to when splitting.
                var roundingDigits = QueryManager.ExecuteSimpleQuery<int>("", "OADM", "QtyDec");

                // When a batch number already exists for this MOR, item and revision, a single
                // batch is generated whatever count was entered.
                if (BatchNumberGenerator.CheckIfThereIsMORBatchNumber(string.Empty, batches.MorNumber, batches.ItemCode, batches.Revision))
                {
                    counter = 1;
                }

                // Math.Round on a decimal rounds halves to even. Example: qty 10, counter 3, 2
                // digits gives 3.33 each, total 9.99, lastAdd 0.01, so the last batch gets 3.34.
                // With qty 2, counter 3 and 0 digits, each batch gets 1, total 3, lastAdd -1, and
                // the last batch gets 0.
                var roundedQty = Math.Round(qty / counter, roundingDigits);
                var totalQty = roundedQty * counter;
                decimal lastAdd = 0;
                if (totalQty != qty)
                {
                    lastAdd = qty - totalQty;
                    // This message says the remainder goes to the last row, and it is shown with
                    // the error message type.
                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RestInAlstRrow"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
                List<BatchNumberGeneratedResults> results = new List<BatchNumberGeneratedResults>();
                int ctrFormula = 0, ctrSupFormula = 0;
                // ctrFormula and ctrSupFormula come back from the generator, and both write paths
                // use them to roll the counters back on failure. The flag is true when there is no
                // pick number.
                results = BatchNumberGenerator.GenerateBatches("", batches.ItemCode, batches.Classification, batches.Revision, batches.RevisionDscRiption, counter, out ctrFormula, out ctrSupFormula, string.IsNullOrEmpty(batches.PickNumer), batches.MorNumber, batches.PickNumer);
                var frm = ConnectionHolder.Application.Forms.Item(uid);
                // The "Generating" flag is stored under a key built from the parent's UID while
                // the parent is being filled. The finally block clears it even when filling
                // throws.
                string frmKey = "GenerateBatchesGuard_" + uid;
                try
                {
                    FormDataHolder.SetResource(frmKey, "Generating", true);
                    // The same -100 marker picks the document path instead of typing into the
                    // parent's matrix.
                    if (maxqty != -100)
                        StartClickingSAP(roundedQty, lastAdd, frm, results, itemEvent.CurrentForm, batches.ItemCode, ctrFormula, ctrSupFormula);
                    else
                        StartClickingPFSelector(roundedQty, lastAdd, frm, results, itemEvent.CurrentForm, batches.ItemCode, ctrFormula, ctrSupFormula);
                }
                finally
                {
                    FormDataHolder.Clear(frmKey);
                }

                return;
            }
        }

        /// <summary>
        /// Writes the batches into the pick receipt document's picked lines for the row selected in
        /// the parent's dtPickItms grid. It works on the document object rather than on UI cells,
        /// then refreshes the parent's batch view, switches OK mode to update mode and closes the
        /// dialog.
        /// </summary>
        private void StartClickingPFSelector(decimal roundedQty, decimal lastAdd, Form frm, List<BatchNumberGeneratedResults> results, Form genfrm, string itemCode, int ctrFormula, int ctrSupFormula)
        {
            var pOrder = FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo") as IPickReceipt;

            var dt = frm.DataSources.DataTables.Item("dtPickItms");
            var selectedRow = PickReceiptBatchSelectorEventHandler._lastSelectedRows[frm.UniqueID];

            int lineNum = dt.GetValue("LineNum", selectedRow);

            // The selected grid row's LineNum finds the required item. If none matches, nothing is
            // written and the dialog stays open.
            var currentItem = pOrder.RequiredItems.FirstOrDefault(p => p.U_LineNum == lineNum);

            if (currentItem == null) return;

            // The cursor is put on the last picked line, so the reuse-or-append step below starts
            // from there.
            pOrder.PickedItems.SetCurrentLine(pOrder.PickedItems.Count - 1);
            // This runs before the loop, ahead of any change to the picked lines.
            PickReceiptHelper.SaveBatchesForSelectedRow(frm, selectedRow);
            // Counter counts the batches written so far. The one where counter + 1 equals
            // results.Count takes lastAdd.
            int counter = 0;
            foreach (var result in results)
            {
                bool added = false;
                try
                {
                    // If an unreceipted picked line with the same batch number already exists for
                    // this required line, the quantity is added to that line and no new line is
                    // created.
                    if (pOrder.PickedItems.Any(x => x.U_BnDistNumber == result.DistNumber && x.U_Receipted != "Y" && x.U_ReqItmLn == currentItem.U_LineNum))
                    {
                        var found = false;
                        for (int i = 0; i < pOrder.PickedItems.Count; i++)
                        {
                            pOrder.PickedItems.SetCurrentLine(i);
                            if (pOrder.PickedItems.U_BnDistNumber == result.DistNumber && pOrder.PickedItems.U_Receipted != "Y" && pOrder.PickedItems.U_ReqItmLn == currentItem.U_LineNum)
                            {
                                pOrder.PickedItems.U_Quantity += counter + 1 == results.Count ? (double)(roundedQty + lastAdd) : (double)(roundedQty);
                                found = true;
                                break;
                            }
                        }
                        // The cursor goes back to the last line after the search, so the append
                        // step below stays correct even when nothing was found.
                        pOrder.PickedItems.SetCurrentLine(pOrder.PickedItems.Count - 1);
                        if (found) { counter++; continue; }
                    }
                    // A last line with an empty item code is filled in place; otherwise a new line
                    // is appended.
                    if (!string.IsNullOrEmpty(pOrder.PickedItems.U_ItemCode))
                        pOrder.PickedItems.Add();
                    // Added marks the row this pass writes, so the catch block removes only that
                    // row.
                    added = true;
                    pOrder.PickedItems.U_ItemCode = currentItem.U_ItemCode;
                    pOrder.PickedItems.U_Revision = currentItem.U_RevisionCode;
                    pOrder.PickedItems.U_BnMnfDate = result.ManufacturingDate;
                    pOrder.PickedItems.U_BnInDate = result.AdmissionDate;
                    pOrder.PickedItems.U_BnConsDate = result.ConsumeDate;
                    pOrder.PickedItems.U_BnDistNumber = result.DistNumber;
                    pOrder.PickedItems.U_BnExpDate = result.ExpiryDate;
                    pOrder.PickedItems.U_BnExpTime = result.ExpiryTime;
                    // Example: 3 results with roundedQty 3.33 and lastAdd 0.01 give 3.33, 3.33 and
                    // 3.34.
                    pOrder.PickedItems.U_Quantity = counter + 1 == results.Count ? (double)(roundedQty + lastAdd) : (double)(roundedQty);
                    pOrder.PickedItems.U_BnInspDate = result.InspectionDate;
                    pOrder.PickedItems.U_BnLInspDate = result.LastInspectionDate;
                    pOrder.PickedItems.U_BnNInspDate = result.NextInspectionDate;
                    pOrder.PickedItems.U_BnQCStatus = result.QCStatus;
                    pOrder.PickedItems.U_BnStatus = result.Status;
                    pOrder.PickedItems.U_SupNumber = result.SuppNumber;
                    pOrder.PickedItems.U_BnWConsDate = result.WarningConsumeDate;
                    pOrder.PickedItems.U_BnWExpDate = result.WarningExpiryDate;
                    pOrder.PickedItems.U_Origin = result.Origin;
                    pOrder.PickedItems.U_BestBefDate = result.BestBeforeDate;
                    pOrder.PickedItems.U_ReqItmLn = currentItem.U_LineNum;

                    counter++;
                }
                catch
                {
                    // The counters are rolled back by the number of batches generated but not yet
                    // written. With 5 generated and a failure on the third, counter is 2 and the
                    // rollback is ctrFormula - 2. The row this pass writes (appended, or the blank
                    // row reused) is then removed and the exception is rethrown; a line that was
                    // there before is kept.
                    if (ctrFormula > 0 || ctrSupFormula > 0)
                        BatchNumberGenerator.RollbackBatchCounters(string.Empty, itemCode, (ctrFormula - counter), (ctrSupFormula - counter));
                    if (added)
                        pOrder.PickedItems.DelRowAtPos(pOrder.PickedItems.Count - 1);
                    throw;
                }
            }
            // Default bin allocations are created only after every batch is written, and then the
            // parent's batch view for the row is reloaded.
            PickReceiptHelper.CreateDefaultBinAllocationsForBatchItems(frm, selectedRow);
            PickReceiptHelper.LoadBatchesForSelectedLine(frm, selectedRow, genfrm);
            // A parent in OK mode is moved to update mode so the new picked lines are seen as a
            // change to save.
            if (frm.Mode == BoFormMode.fm_OK_MODE)
                frm.Mode = BoFormMode.fm_UPDATE_MODE;

            genfrm.Close();
        }

        /// <summary>
        /// Converts a date to the yyyyMMdd text the matrix cells take. MinValue and MaxValue stand
        /// for no date and give an empty string, which leaves the cell blank.
        /// </summary>
        private string GetUIDateString(DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue) return string.Empty;
            return date.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Reads the extra attributes from the dialog and closes it. For each batch it then fills
        /// the last visible row of the parent's matrix "3", activating each cell before setting its
        /// value, and finally presses the parent's button "1". The parent is frozen while this runs
        /// and is unfrozen in the finally block.
        /// </summary>
        private void StartClickingSAP(decimal qty, decimal lastAdd, Form frm, List<BatchNumberGeneratedResults> batches, Form genfrm, string itemCode, int ctrFormula, int ctrSupFormula)
        {
            // The progress bar has one step per batch, and its first text shows 0 of the total.
            var progress = new ProgressBarManager(ConnectionHolder.Application, String.Format(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GeneratingBatches"), 0, batches.Count), batches.Count);

            try
            {
                (genfrm.Items.Item("AdditAttr").Specific as Matrix).FlushToDataSource();
                DateTime? admDate = null;
                DateTime? mnfDate = null;
                string location = null;
                string details = null;
                // The AdditAttr matrix was flushed just before, so these reads see the latest
                // edits. Only row 0 is read, and its values apply to every batch.
                var attrDt = genfrm.DataSources.DataTables.Item("AdditAttr");
                if (attrDt != null && attrDt.GetValue("AdmDate", 0) != null)
                    admDate = attrDt.GetValue("AdmDate", 0);
                if (attrDt != null && attrDt.GetValue("MnfDate", 0) != null)
                    mnfDate = attrDt.GetValue("MnfDate", 0);
                if (attrDt != null && attrDt.GetValue("Location", 0) != null)
                    location = attrDt.GetValue("Location", 0);
                if (attrDt != null && attrDt.GetValue("Details", 0) != null)
                    details = attrDt.GetValue("Details", 0);
                // In each pair, Item1 is a column UID in the parent's matrix and Item2 is a column
                // name in AdditAttr. Only values that are not null are copied, as strings.
                List<Tuple<string, string>> attributes = FormDataHolder.GetResource(genfrm.UniqueID, "UDFGenBatch") as List<Tuple<string, string>>;
                var udfs = new List<Tuple<string, string>>();
                foreach (var attribute in attributes)
                {
                    if (attrDt.GetValue(attribute.Item2, 0) != null)
                        udfs.Add(new Tuple<string, string>(attribute.Item1, attrDt.GetValue(attribute.Item2, 0).ToString()));
                }

                // The dialog is closed only after its values have been copied, because everything
                // below uses the copies.
                genfrm.Close();
                frm.Select();
                frm.Freeze(true);
                var okBtn = frm.Items.Item("1");
                var mtx = (frm.Items.Item("3").Specific as Matrix);
                // Cols maps the names from GetBatchColumns to this matrix's column UIDs. The
                // indexed cells use columns from position 2 onward, because j first counts the
                // batch number and quantity cells.
                var cols = CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling.BatchGeneratorMenuEventHandler.ObtainColumnInformations(mtx);
                var columns = CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling.BatchGeneratorMenuEventHandler.GetBatchColumns();
                mtx.GetCellFocus();
                // A DspBUoM of "0" sends the quantity to column "234000024"; any other value uses
                // column "5".
                var decimalSettings = QueryManager.ExecuteSimpleQuery<string>("", "OADM", "DspBUoM");

                for (int i = 0; i < batches.Count; i++)
                {
                    progress.SetText(String.Format(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GeneratingBatches"), i + 1, batches.Count));
                    progress.NextPosition();
                    int j = 0;
                    // Each batch is typed into the last visible row, which is clicked in column
                    // "2" first.
                    int row = mtx.VisualRowCount;
                    (mtx.Columns.Item("2").Cells.Item(row)).Click(BoCellClickType.ct_Regular, 0);
                    string currentCol = "2";
                    try
                    {
                        // Same last-batch rule as on the document path: only the final batch adds
                        // lastAdd.
                        var qtyPerBatch = i + 1 == batches.Count ? (double)(qty + lastAdd) : (double)(qty);
                        var batch = batches[i];
                        ((EditText)mtx.GetCellSpecific("2", row)).Active = true;
                        ((EditText)mtx.GetCellSpecific("2", row)).Value = batch.DistNumber;
                        j++;
                        if (decimalSettings.Equals("0", StringComparison.InvariantCultureIgnoreCase))
                        {
                            currentCol = "234000024";
                            ((EditText)mtx.GetCellSpecific("234000024", row)).Active = true;
                            ((EditText)mtx.GetCellSpecific("234000024", row)).Value = qtyPerBatch.ToString().Replace(",", ".");
                            j++;
                        }
                        else
                        {
                            currentCol = "5";
                            ((EditText)mtx.GetCellSpecific("5", row)).Active = true;
                            ((EditText)mtx.GetCellSpecific("5", row)).Value = qtyPerBatch.ToString().Replace(",", ".");
                            j++;
                        }
                        // From here on currentCol is null, so the catch block finds the failing
                        // column through j instead.
                        currentCol = null;

                        ((ComboBox)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((ComboBox)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Select(batch.StatusStr, BoSearchKey.psk_ByValue);
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = GetUIDateString(batch.ExpiryDate);
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = GetUIDateString(batch.ConsumeDate);
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = GetUIDateString(batch.InspectionDate);
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = batch.SuppNumber;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = GetUIDateString(batch.LastInspectionDate);
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = GetUIDateString(batch.NextInspectionDate);
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = GetUIDateString(batch.WarningConsumeDate);
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = GetUIDateString(batch.WarningExpiryDate);
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        // The expiry time is written as an HHmm number. For example, 14:05 gives
                        // 1405 and 09:30 gives 930, with no leading zero.
                        int time = batch.ExpiryTime.Hour * 100 + batch.ExpiryTime.Minute;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = time.ToString();
                        ((ComboBox)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((ComboBox)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Select(batch.QCStatusStr, BoSearchKey.psk_ByValue);
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = batch.RevisionDscription;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = batch.Revision;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = batch.Origin;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j++]], row)).Active = true;
                        ((EditText)mtx.GetCellSpecific(cols[columns[j - 1]], row)).Value = GetUIDateString(batch.BestBeforeDate);

                        // These dialog-level attributes are written to every batch row, but only
                        // when they were entered.
                        if (admDate.HasValue)
                        {
                            currentCol = "12";
                            ((EditText)mtx.GetCellSpecific("12", row)).Active = true;
                            ((EditText)mtx.GetCellSpecific("12", row)).Value = GetUIDateString(admDate.Value);
                        }

                        if (mnfDate.HasValue)
                        {
                            currentCol = "11";
                            ((EditText)mtx.GetCellSpecific("11", row)).Active = true;
                            ((EditText)mtx.GetCellSpecific("11", row)).Value = GetUIDateString(mnfDate.Value);
                        }

                        if (location != null)
                        {
                            currentCol = "20";
                            ((EditText)mtx.GetCellSpecific("20", row)).Active = true;
                            ((EditText)mtx.GetCellSpecific("20", row)).Value = location;
                        }

                        if (details != null)
                        {
                            currentCol = "14";
                            ((EditText)mtx.GetCellSpecific("14", row)).Active = true;
                            ((EditText)mtx.GetCellSpecific("14", row)).Value = details;
                        }

                        foreach (var udf in udfs)
                        {
                            // UDF names longer than 20 characters are cut to their first 20 and
                            // written without further checks. Shorter names are skipped when the
                            // value is empty or "0", and combo boxes are set with Select by value.
                            currentCol = udf.Item1.Length > 20 ? udf.Item1.Substring(0, 20) : udf.Item1;
                            if (udf.Item1.Length > 20)
                            {
                                mtx.GetCellSpecific(udf.Item1.Substring(0, 20), row).Active = true;
                                mtx.GetCellSpecific(udf.Item1.Substring(0, 20), row).Value = udf.Item2;
                            }
                            else if (!String.IsNullOrEmpty(udf.Item2) && udf.Item2.ToString() != "0")
                            {
                                mtx.GetCellSpecific(udf.Item1, row).Active = true;
                                if (mtx.GetCellSpecific(udf.Item1, row) is ComboBox)
                                {
                                    ((ComboBox)mtx.GetCellSpecific(udf.Item1, row)).Select(udf.Item2, BoSearchKey.psk_ByValue);

                                }
                                else
                                {
                                    mtx.GetCellSpecific(udf.Item1, row).Value = udf.Item2;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // On "Form - Bad Value" the batch number cell is cleared and the whole
                        // method returns without pressing OK. Rows already typed stay in place,
                        // and the finally block still unfreezes the form.
                        if (ex.Message.StartsWith("Form - Bad Value"))
                        {
                            ((EditText)mtx.GetCellSpecific("2", row)).Value = "";
                            return;
                        }
                        // These two errors are reported with the column name, and the loop goes on
                        // to the next batch.
                        if (ex.Message.StartsWith("Valid Value - Value does not Exist") || ex.Message.StartsWith("Item - Form item is not editable"))
                        {
                            // For the indexed columns j has already moved past the column that failed,
                            // so stepping it back once gives the column that raised the error.
                            var colName = currentCol ?? cols[columns[--j]];
                            ExceptionHandler.RegisterErrorAndDisplay(new Result { Errors = { new Error(String.Format(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchColumnNotActive"), colName)) } }, true);
                        }
                        else
                        {
                            // Any other error rolls the counters back by the batches not yet
                            // typed. For example, with 5 generated and a failure at i = 2, the
                            // rollback is ctrFormula - 2.
                            if (ctrFormula > 0 || ctrSupFormula > 0)
                                BatchNumberGenerator.RollbackBatchCounters(string.Empty, itemCode, (ctrFormula - i), (ctrSupFormula - i));
                            // When the row's batch number cell is filled, row RowCount - 1 is
                            // deleted; otherwise row RowCount is deleted.
                            if (!string.IsNullOrEmpty((mtx.GetCellSpecific("2", row) as EditText).Value))
                                mtx.DeleteRow(mtx.RowCount - 1);
                            else
                                mtx.DeleteRow(mtx.RowCount);
                            ExceptionHandler.RegisterErrorAndDisplay(new Result { Errors = { new Error(ex.Message) } }, true);
                            // The parent's OK button is pressed before the exception is rethrown,
                            // so rows typed so far are confirmed.
                            okBtn.Click(BoCellClickType.ct_Regular);
                            throw;
                        }
                    }
                }
                // This is reached only when every batch was typed or skipped with a reported
                // column error.
                okBtn.Click(BoCellClickType.ct_Regular);
            }
            finally
            {
                // The progress bar is stopped and disposed and the parent is unfrozen on every
                // exit, including the early return and the rethrow.
                progress.Stop();
                progress.Dispose();
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for the batch generation dialog's form type.
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            return "DORBEFEN_GenBtch" == itemEvent.FormTypeEx;
        }
    }
}
