/*
 * Drives the pick receipt batch selector form: choosing pick lines, editing and checking their
 * batches, opening the batch generator and bin allocation child forms, and writing results back to
 * the parent pick receipt form named in "udsFather". The static _lastSelectedRows map, keyed by
 * form UID, holds the current grdItms row. Grid clicks save the previous line's batches and load
 * the new line's through PickReceiptHelper, and later handlers read that entry. The pick receipt
 * document lives in FormDataHolder under "pOrderUdo". Pressing "1" in update mode saves into it,
 * loads it into the parent form, then stores a fresh copy read back from the parent.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.Tools.Batches;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using CylaLia.ProcessForce.UI.Forms.Custom.GenerateBatches;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using System.Globalization;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptBatchSelector
{
    /// <summary>
    /// HandleEvent accepts only events whose FormTypeEx is this same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PickReceiptBatchSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Set by the catch in the OK handling of OnItemPressedBefore when saving fails. The next
        /// OnItemPressedAfter puts the form back into update mode and clears it. It is an instance
        /// field, not keyed by form.
        /// </summary>
        bool changetoFormModeUpdate = false;
        //keeps last selected row in pickLines grid for each opened form instance
        static Dictionary<string, int> _lastSelectedRows = new Dictionary<string, int>();

        public PickReceiptBatchSelectorEventHandler()
        {
            // The layout is loaded once per handler instance so that OnFormResizeAfter can
            // reposition items.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The XML path is resolved against the process's current directory, not the assembly
            // location.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/PickReceiptSelectors/Batches/DORBEFEN_PickReceiptBatchSelector.xml"));
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Writes the chosen country's Code into the Origin cell of the batch row that raised
            // the event. The form then goes to update mode so the change can be saved.
            if (itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_CountryCode")
            {
                // A cancelled choice arrives with no selected objects, and nothing is written.
                if (itemEvent.CFL_Event.SelectedObjects == null) return;
                SAPbouiCOM.DataTable dtPickItms = ((SAPbouiCOM.Grid)itemEvent.CurrentForm.Items.Item("grdBatches").Specific).DataTable;
                dtPickItms.SetValue("Origin", itemEvent.Row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PReceiptBatchS";
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Restores update mode after a failed save, because the failure handler cannot keep
            // the mode itself once it rethrows.
            if (changetoFormModeUpdate)
            {
                itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                changetoFormModeUpdate = false;
            }

            if (itemEvent.ItemUID == "btnGenBtch")
            {
                try
                {
                    // Adding fails once "ChildUID" already exists from an earlier press. The empty
                    // catch ignores that so the rest of the handler still runs.
                    itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 120);
                }
                catch { }

                BatchGeneratorMenuEventHandler.BatchGenerateItem batchGenObj = new BatchGeneratorMenuEventHandler.BatchGenerateItem();
                var dtPickItms = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms");
                // Nothing is generated until a pick line has been clicked on this form instance,
                // because only the grid click in OnItemPressedBefore fills this
                // entry.
                if (!_lastSelectedRows.ContainsKey(itemEvent.FormUID))
                {
                    return;
                }
                // The remembered grid row is turned into the pick line's LineNum, which is then
                // matched against the document's RequiredItems by U_LineNum.
                var selectedRow = _lastSelectedRows[itemEvent.FormUID];
                int lineNum = dtPickItms.GetValue("LineNum", selectedRow);

                var currentFormIPickReceipt = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo") as IPickReceipt;
                var reqLine = currentFormIPickReceipt.RequiredItems.FirstOrDefault(p => p.U_LineNum == lineNum);
                // When no required line has that number, no batch generator form is opened.
                if (reqLine != null)
                {
                    batchGenObj.Classification = reqLine.U_Classification;
                    batchGenObj.DocLine = reqLine.U_LineNum;
                    batchGenObj.ItemCode = reqLine.U_ItemCode;

                    try
                    {
                        //return max available quantity (Qty than customer can receipt)  (Needed - Receipted - Picked)
                        string parentUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").Value;
                        // Reads the picked quantity from the parent form's required items matrix.
                        // Picks already receipted are excluded from the sum. Example: cell 10,
                        // open picks 4 and 2, quantity 4. If open picks total 12, the result is
                        // clamped to 0.
                        var requiredItemMatrix = ConnectionHolder.Application.Forms.Item(parentUID).Items.Item("preRqIMtx");
                        var matrix = requiredItemMatrix.Specific as SAPbouiCOM.Matrix;
                        //logic for single pick
                        double quantityToBePicked = Double.Parse((matrix.GetCellSpecific("rqIPiQCol", reqLine.U_LineNum) as dynamic).Value, CultureInfo.InvariantCulture);
                        var quantitativePicks = currentFormIPickReceipt.PickedItems.Where(x => x.U_ReqItmLn == reqLine.U_LineNum && !x.U_Receipted.Equals("Y", StringComparison.InvariantCultureIgnoreCase)).Sum(c => c.U_Quantity);
                        batchGenObj.Quantity = quantityToBePicked - quantitativePicks < 0 ? 0 : quantityToBePicked - quantitativePicks;
                    }
                    catch
                    {
                        // Any failure above, such as a missing parent form or an unparsable cell,
                        // falls back to planned minus receipted minus picked. Example: 10 − 3 − 2
                        // = 5, with negatives clamped to 0.
                        batchGenObj.Quantity = (reqLine.U_PlannedQty - reqLine.U_ReceiptedQty - reqLine.U_PickedQty) < 0 ? 0 : reqLine.U_PlannedQty - reqLine.U_ReceiptedQty - reqLine.U_PickedQty;
                    }

                    batchGenObj.Revision = reqLine.U_RevisionCode;
                    batchGenObj.RevisionDscRiption = ItemDetails.GetRevisionName(string.Empty, batchGenObj.ItemCode, batchGenObj.Revision);
                    batchGenObj.MorNumber = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocNum", "DocEntry", reqLine.U_BaseEntry).ToString();
                    batchGenObj.PickNumer = currentFormIPickReceipt.DocNum.ToString();

                    // The generator form takes its input through static members. They must all be
                    // set before the dispatch below loads the form.
                    GenerateBatchesForm.Data = batchGenObj;
                    GenerateBatchesForm.Whs = reqLine.U_DstWhsCode;
                    GenerateBatchesForm.ParentFormType = GenerateBatchesForm.ParentType.PickReceipt;
                    GenerateBatchesForm.ParentFormUID = itemEvent.FormUID;

                    var formBatch = FormDispatcher.Dispatch("DORBEFEN_BatchGenSP").LoadForm();
                    // Recording the child's UID lets OnFormActivateAfter bring the generator back
                    // to front when this form is activated.
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = formBatch.UniqueID;
                }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clicks on negative rows are ignored. Only real rows of grdItms switch the current
            // pick line.
            if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
            {
                //save batches for selected line
                if (_lastSelectedRows.ContainsKey(itemEvent.FormUID) && _lastSelectedRows[itemEvent.FormUID] != itemEvent.Row)
                {
                    // Saving happens only when moving to a different row. Clicking the current row
                    // again reloads its batches without saving first, so unsaved edits in the
                    // batch grid are replaced by the loaded values.
                    PickReceiptHelper.SaveBatchesForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                }

                //load batches for selected line
                (itemEvent.CurrentForm.Items.Item("grdItms").Specific as SAPbouiCOM.Grid).Rows.SelectedRows.Add(itemEvent.Row);
                PickReceiptHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, itemEvent.Row);
                // Stored after loading so that later handlers find this row as the current pick
                // line.
                _lastSelectedRows[itemEvent.FormUID] = itemEvent.Row;
            }

            // OK button in update mode: validate and save the current line's batches, then push
            // the whole document to the parent form.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                string parentUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").Value;
                var parentForm = ConnectionHolder.Application.Forms.Item(parentUID);
                bool operationSucceded = true;
                try
                {
                    // The parent form is frozen while it is rewritten. The finally block always
                    // unfreezes it, also after the early return and the rethrow.
                    parentForm.Freeze(true);

                    if (!ValidateBeforeSaveBatches(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]))
                    {
                        operationSucceded = false;
                        // Cancelling the press keeps the form open in update mode. Because
                        // operationSucceded is false, the finally block leaves the parent's mode
                        // alone.
                        SetBubbleEvent(false);
                        return;
                    }

                    PickReceiptHelper.SaveBatchesForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);

                    var pickupOrderUdo = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo") as IPickReceipt;
                    foreach (var requiredItem in pickupOrderUdo.RequiredItems)
                    {
                        // Picked quantity is filled only for lines that are still zero and count
                        // as filled rows. It becomes the sum of their picks, for example 2 + 3 =
                        // 5. Lines that already have a non-zero quantity keep it.
                        if (requiredItem.U_PickedQty == 0 && (requiredItem as PickReceiptRequiredItems).IsRowFilled())
                        {
                            requiredItem.U_PickedQty = pickupOrderUdo.PickedItems.Where(x => x.U_ReqItmLn == requiredItem.U_LineNum).Sum(q => q.U_Quantity);
                        }
                    }

                    // Each required line is made current in turn before its bin allocations are
                    // set, so allocations are built per line.
                    for (int i = 0; i < pickupOrderUdo.RequiredItems.Count; i++)
                    {
                        (pickupOrderUdo.RequiredItems as IUDOChildBean).SetCurrentLine(i); //SetCurrentLine is part of IUDOChildBean
                        (pickupOrderUdo.RequiredItems as PickReceiptRequiredItems).SetBinAllocations();
                    }

                    (pickupOrderUdo as UIUDOBean).LoadToForm(parentForm);
                    // After loading the document into the parent, a new document is read back from
                    // the parent form and replaces the stored one. This form then works on the
                    // same state the parent shows.
                    var helperIPickReceipt = UdoFactoryClass.CreateDocument("", ObjectTypes.PickReceipt) as IPickReceipt;
                    (helperIPickReceipt as UIUDOBean).LoadFromForm(parentForm, true);

                    FormDataHolder.SetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo", helperIPickReceipt);

                    // Runs on the reloaded document, so it compares what the parent form now
                    // holds.
                    ValidateIfRequiredPickedQtyAndPickedSelectedQuantitiesAreSame(itemEvent.CurrentForm, helperIPickReceipt);
                }
                catch (Exception ex)
                {
                    // On any error the press is cancelled and the form stays in update mode. The
                    // flag also restores that mode in the next after event. The exception is
                    // rethrown with the same message and the original as inner exception.
                    operationSucceded = false;
                    changetoFormModeUpdate = true;
                    SetBubbleEvent(false);
                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    throw new Exception(ex.Message, ex);
                }
                finally
                {
                    parentForm.Freeze(false);
                    // A successful save moves the parent from OK to update mode so the changes
                    // still have to be saved there. A parent already in another mode is not
                    // changed.
                    if (operationSucceded && parentForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }

            // OK button in OK mode means the form is being closed. Its stored document and
            // remembered row are dropped, and the parent's "AssgForm" marker is cleared.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE && itemEvent.ItemUID == "1")
            {
                FormDataHolder.Clear(itemEvent.CurrentForm.UniqueID);
                _lastSelectedRows.Remove(itemEvent.CurrentForm.UniqueID);
                string parentUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").Value;
                var parentForm = ConnectionHolder.Application.Forms.Item(parentUID);
                parentForm.DataSources.UserDataSources.Item("AssgForm").ValueEx = "";
            }
        }

        /// <summary>
        /// Compares the selected pick line's U_PickedQty with the sum of picked item quantities on
        /// that line. Example: picked 5 against picks 2 + 2 gives a status message.
        /// </summary>
        private void ValidateIfRequiredPickedQtyAndPickedSelectedQuantitiesAreSame(Form currentForm, IPickReceipt pr)
        {
            var dtPickItms = currentForm.DataSources.DataTables.Item("dtPickItms");
            int lineNum = dtPickItms.GetValue("LineNum", _lastSelectedRows[currentForm.UniqueID]);

            // Only compares the selected line and only posts a status message; it doesn't block
            // the save. Without a required line of that number the check is skipped.
            var requiredItem = pr.RequiredItems.FirstOrDefault(x => x.U_LineNum == lineNum);
            // Only the selected line is compared, and the result is only a status message. The
            // save is not blocked. Without a required line of that number, the check is skipped.
            if (requiredItem != null && requiredItem.U_PickedQty != pr.PickedItems.Where(x => x.U_ReqItmLn == lineNum).Sum(x => x.U_Quantity))
            {
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_RequiredPickedQtyIsNotEqualToSumOfPickedItemsQuantities"), BoMessageTime.bmt_Medium, false);
            }
        }

        /// <summary>
        /// Reports duplicate batch numbers among rows not yet receipted. Example: rows A, B, A give
        /// an error on the second A. Receipted rows are neither checked nor added to the list, so a
        /// receipted A next to an open A passes.
        /// </summary>
        private bool ValidateBeforeSaveBatches(Form frm, int selectedRow)
        {
            bool isValid = true;
            var dtPickItms = frm.DataSources.DataTables.Item("dtPickItms");
            var dtBatches = frm.DataSources.DataTables.Item("dtBatches");
            int lineNum = dtPickItms.GetValue("LineNum", selectedRow);
            List<string> batches = new List<string>();

            var currentFormIPickReceipt = FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo") as IPickReceipt;

            for (int i = 0; i < dtBatches.Rows.Count; i++)
            {
                string batchNum = dtBatches.GetValue("Batch", i);
                if (dtBatches.GetValue("Receipted", i) != "Y")
                {
                    if (batches.Contains(batchNum))
                    {
                        // Scanning continues after a duplicate, so each repeat posts its own
                        // status bar error and the last one stays visible.
                        isValid = false;
                        var reqLine = currentFormIPickReceipt.RequiredItems.FirstOrDefault(p => p.U_LineNum == lineNum);
                        var itemCode = reqLine != null ? reqLine.U_ItemCode : "";
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DuplicateBatchesOnReceipt", batchNum, itemCode), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }
                    batches.Add(batchNum);
                }
            }

            return isValid;
        }

        /// <summary>
        /// Before a validation on the form, totals the batch quantities for the selected pick line
        /// and keeps a blank entry row in the batch grid.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {

            SAPbouiCOM.DataTable dtPickItms = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms");
            SAPbouiCOM.DataTable dtBatches = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBatches");

            SAPbouiCOM.Grid grdItms = (itemEvent.CurrentForm.Items.Item("grdItms").Specific as SAPbouiCOM.Grid);
            SAPbouiCOM.Grid grdBatches = (itemEvent.CurrentForm.Items.Item("grdBatches").Specific as SAPbouiCOM.Grid);

            // Nothing happens unless a pick line is selected in grdItms.
            if (grdItms.Rows.SelectedRows != null && grdItms.Rows.SelectedRows.Count > 0)
            {
                // Only the first selected row, in row order, receives the total.
                int index = grdItms.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);

                try
                {
                    itemEvent.CurrentForm.Freeze(true);

                    // An empty batch grid gets neither a blank row nor a new CreatedQty.
                    if (dtBatches.Rows.Count > 0)
                    {
                        double sum = 0;
                        bool isEmptyLineExists = false;
                        for (int i = 0; i < dtBatches.Rows.Count; i++)
                        {
                            double batchQty = (double)dtBatches.GetValue("BatchQty", i);
                            sum += batchQty;

                            // Any row with a zero or negative quantity counts as the blank entry
                            // row.
                            if (!isEmptyLineExists && batchQty <= 0)
                            {
                                isEmptyLineExists = true;
                            }
                        }

                        // A new row with LineNum −1 is appended only when every row has a positive
                        // quantity. Example: quantities 2 and 3 add a row, while quantities 2 and
                        // 0 do not.
                        if (!isEmptyLineExists)
                        {

                            dtBatches.Rows.Add(1);
                            int vc = dtBatches.Rows.Count - 1;
                            dtBatches.SetValue("LineNum", vc, -1);
                        }

                        if (index > -1)
                        {
                            // The total includes all rows, receipted ones too. Example: 2 + 3
                            // gives CreatedQty 5.
                            dtPickItms.SetValue("CreatedQty", index, sum);

                            dtPickItms.GetValue("WhsCode", index);
                        }
                    }
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }

            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Hidden forms are not resized.
            if (itemEvent.CurrentForm.Visible)
            {
                Form form = itemEvent.CurrentForm;
                formresizer.Resize(ref form);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The ItemCode link's default action is cancelled only when OpenBom reports that it
            // handled the click.
            if (itemEvent.ColUID == "ItemCode")
            {
                if (PickReceiptHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
                {
                    SetBubbleEvent(false);
                }
            }

            // The ItemRev link always opens item details and always cancels the default action.
            if (itemEvent.ColUID == "ItemRev")
            {
                PickReceiptHelper.OpenItemDetails(itemEvent.CurrentForm, itemEvent.Row);
                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID == "BinQty")
            {
                // Without a remembered pick line, the link is cancelled and no bin allocation
                // form is opened.
                if (_lastSelectedRows.ContainsKey(itemEvent.FormUID))
                {
                    PickReceiptHelper.SaveBatchesForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                }
                else
                {
                    ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("ReopenForm"), BoMessageTime.bmt_Medium);
                    SetBubbleEvent(false);
                    return;
                }

                // Opens the bin allocation form and records its UID in "udsChild" for
                // OnFormActivateAfter. The form is filled from the document for the current pick
                // line's LineNum and the clicked batch row.
                SetBubbleEvent(false);
                var currentFormIPickReceipt = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo") as IPickReceipt;
                PickReceiptBinAllocationsForm binAllocatioAForm = new PickReceiptBinAllocationsForm(ConnectionHolder.Application);
                binAllocatioAForm.SetPathToFormXML(@"UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml");
                var form = binAllocatioAForm.LoadForm();
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx = form.UniqueID;
                PickReceiptBinController.FillBinAllocationForm(form, currentFormIPickReceipt, BinManageType.Batches, itemEvent.CurrentForm.UniqueID, PickReceiptHelper.GetLineNumForSelectedPickLine(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]), itemEvent.Row);
            }

            if (itemEvent.ColUID == "Batch")
            {
                var dtPickItms = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms");
                var dtBatches = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBatches");

                if (_lastSelectedRows.ContainsKey(itemEvent.FormUID))
                {
                    string batch = dtBatches.GetValue("Batch", itemEvent.Row);
                    // Batch details are opened by the current pick line's ItemCode and the clicked
                    // batch number. A false result means the batch could not be shown, and
                    // "BatchNotYetAdded" is posted.
                    if (!UIBatchTools.OpenAdditionalBatchDetails(dtPickItms.GetValue("ItemCode", _lastSelectedRows[itemEvent.FormUID]), batch))
                    {
                        ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("BatchNotYetAdded"), BoMessageTime.bmt_Medium);
                    }
                }
                else
                {
                    ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("ReopenForm"), BoMessageTime.bmt_Medium);
                }

                // The default link action for Batch is cancelled in every case.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While a bin allocation child is recorded, activating this form selects the child
            // instead.
            string childUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx;
            if (!string.IsNullOrEmpty(childUID))
            {
                ConnectionHolder.Application.Forms.Item(childUID).Select();
                SetBubbleEvent(false);
            }

            // "ChildUID" exists only after the first batch generator press, so reading it earlier
            // fails. The empty catch ignores that case.
            try
            {
                string BatchChildUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(BatchChildUID))
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(BatchChildUID).Select();
                }
            }
            catch { }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only for a changed BatchQty cell while a pick line is remembered for this form.
            if (itemEvent.ColUID == "BatchQty"
                && itemEvent.ItemChanged
                && _lastSelectedRows.ContainsKey(itemEvent.FormUID))
            {

                try
                {
                    itemEvent.CurrentForm.Freeze(true);

                    SAPbouiCOM.Grid grdBatches = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid);
                    // The focused cell is captured before the reload, because reloading the batch
                    // grid loses focus. It is restored afterwards.
                    var cellFocus = grdBatches.GetCellFocus();

                    // Save, create default bin allocations, then reload. The grid then shows any
                    // rows or values the helpers changed for the current pick line.
                    PickReceiptHelper.SaveBatchesForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                    PickReceiptHelper.CreateDefaultBinAllocationsForBatchItems(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                    PickReceiptHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);

                    grdBatches.SetCellFocus(cellFocus.rowIndex, cellFocus.ColumnIndex);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }
    }
}
