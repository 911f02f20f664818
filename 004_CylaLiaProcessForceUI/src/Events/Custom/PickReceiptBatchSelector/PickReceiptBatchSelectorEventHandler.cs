/*
 * Handles the item events of the pick receipt batch selector form, which shows the pick items of a
 * document in one grid (dtPickItms in grdItms) and the batches of the clicked line in another
 * (dtBatches in grdBatches). Clicking an items row saves the batches of the previously clicked row
 * and loads those of the new one. The static _lastSelectedRows map records that row per form UID,
 * and most later handlers need that entry. The pick receipt document is kept in FormDataHolder
 * under "pOrderUdo" for the form's UID. Pressing OK in update mode validates and saves the
 * batches, writes the document into the parent form named by udsFather, and then stores a document
 * freshly read back from that parent. Child forms opened from here have their UIDs stored in
 * ChildUID or udsChild so that activating the selector brings them to the front.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using CylaLia.Core.DI.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Databases.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.SystemForms.MessageBoxEx;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.Tools.Batches;
using CylaLia.ProcessForce.UI.Controls;
using CylaLia.Core.UI.Tools;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptBatchSelector
{
    /// <summary>
    /// The attribute uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PickReceiptBatchSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Holds the last clicked row of the pick items grid for each open selector form, keyed by
        /// form UID. It is static so every form of this type shares it. A form's entry is removed
        /// when it is closed with OK in OK mode.
        /// </summary>
        internal static Dictionary<string, int> _lastSelectedRows = new Dictionary<string, int>();

        /// <summary>
        /// Set only when the OK save in OnItemPressedBefore throws. The next OnItemPressedAfter on
        /// this instance puts the current form back into update mode and clears it. It is an
        /// instance field, not a per-form one, so it is shared by every form this handler instance
        /// serves.
        /// </summary>
        private bool changetoFormModeUpdate;

        public PickReceiptBatchSelectorEventHandler()
        {
            // The resize info is built once per handler instance and used by OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is resolved against the process's current directory, not the
            // assembly location.
            formresizer = new Core.UI.Tools.FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/Batches/DORBEFEN_PickReceiptBatchSelector.xml"));
        }

        /// <summary>
        /// OnChooseFromListBefore
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the revision choose-from-list is filtered here; other lists open without
                // extra conditions.
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_RevisionCode")
                {
                    var frm = itemEvent.CurrentForm;
                    var dataSources = frm.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dataRowTable = dataTables.Item("dtPickItms");
                    var dataTableBatches = dataTables.Item("dtBatches");
                    var items = frm.Items;
                    var itemGrd = items.Item("grdItms");
                    var grid = itemGrd.Specific as Grid;
                    var rows = grid.Rows;
                    var selectedRows = rows.SelectedRows;

                    try
                    {
                        // The item code stays empty when the batch row has no batch number or no
                        // items row is selected, and the conditions are then set with an empty
                        // item code.
                        string itemCode = "";
                        if (!String.IsNullOrEmpty(dataTableBatches.GetValue("Batch", itemEvent.Row)) && selectedRows != null && selectedRows.Count > 0)
                        {
                            // Only the first selected items row, in row order, decides the item
                            // whose revisions are offered.
                            int selRow = selectedRows.Item(0, BoOrderType.ot_RowOrder);
                            itemCode = dataRowTable.GetValue("ItemCode", selRow);
                        }
                        ItemRevisionsHelper.SetRevisionChooseFromListConditions(itemEvent.CurrentForm, itemEvent.CFL_Event.ChooseFromListUID, itemCode);
                    }
                    finally
                    {
                        // The COM wrappers are released in a finally block, so they are freed even
                        // when setting the conditions throws.
                        Memory.ReleaseComObject(new object[] { selectedRows, rows, grid, itemGrd, items, dataTableBatches, dataRowTable, dataTables, dataSources });
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// OnChooseFromListAfter
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The first chosen country's Code goes into the Origin column of the batch row the
                // list was opened from. The form is then forced into update mode regardless of its
                // current mode, so that OK will save.
                if (itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_CountryCode")
                {
                    // SelectedObjects is null when the list is closed without a choice, and the
                    // handler then leaves the row untouched.
                    if (itemEvent.CFL_Event.SelectedObjects == null) return;
                    (itemEvent.CurrentForm.Items.Item("grdBatches").Specific as SAPbouiCOM.Grid).DataTable.SetValue("Origin", itemEvent.Row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_RevisionCode")
                {
                    var frm = itemEvent.CurrentForm;
                    var cflDataTabale = itemEvent.CFL_Event.SelectedObjects;
                    // The nested try/finally blocks release the COM objects in reverse order of
                    // acquisition, including on the early returns.
                    try
                    {
                        if (cflDataTabale == null) return;
                        var cflRows = cflDataTabale.Rows;
                        try
                        {
                            if (cflRows.Count == 0) return;
                            // Only the first chosen revision row is used; an empty code leaves the
                            // batch row unchanged.
                            var revCode = cflDataTabale.GetValue("U_Code", 0).ToString();
                            if (String.IsNullOrEmpty(revCode)) return;
                            var revDesc = cflDataTabale.GetValue("U_Description", 0).ToString();
                            var dataSources = frm.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("dtBatches");
                            try
                            {
                                dataTable.SetValue("RevCode", itemEvent.Row, revCode);
                                dataTable.SetValue("RevName", itemEvent.Row, revDesc);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                            // The mode is only raised from OK mode, so a form already in update or
                            // another mode keeps it.
                            if (frm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(cflRows);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cflDataTabale);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// HandleEvent - handles only the batch selector form
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result;
            try
            {
                // Events of all other form types are passed over by this handler.
                result = itemEvent.FormTypeEx == "DORBEFEN_PReceiptBatchS";
            }
            catch (Exception ex)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// OnItemPressedAfter - opens the batch generator for the selected line
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This restores update mode after a failed OK save, which left the flag set in
                // OnItemPressedBefore.
                if (changetoFormModeUpdate)
                {
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    changetoFormModeUpdate = false;
                }
                if ("btnGenBtch" == itemEvent.ItemUID)
                {
                    // Any failure of Add is ignored. The later Item("ChildUID") call relies on the
                    // source existing after this point.
                    try
                    { itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", BoDataType.dt_SHORT_TEXT, 120); }
                    catch { }

                    var batchData = new BatchGeneratorMenuEventHandler.BatchGenerateItem();

                    var dtPickItms = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms");
                    // Nothing is generated when the generate button is pressed before any
                    // items row was clicked on this form, because the entry is only created in
                    // OnItemPressedBefore.
                    if (!_lastSelectedRows.TryGetValue(itemEvent.FormUID, out var lastSelectedRow)) return;
                    // LineNum of the last clicked items row ties the grid row to a required line
                    // of the held document.
                    int lineNum = dtPickItms.GetValue("LineNum", lastSelectedRow);
                    var pickReceipt = (IPickReceipt)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");
                    // When no required line has that line number, nothing is opened and the press
                    // has no further effect.
                    var reqLine = pickReceipt.RequiredItems.FirstOrDefault(p => p.U_LineNum == lineNum);
                    if (reqLine != null)
                    {
                        batchData.Classification = reqLine.U_Classification;
                        batchData.DocLine = reqLine.U_LineNum;
                        batchData.ItemCode = reqLine.U_ItemCode;
                        try
                        {
                            // Preferred quantity is the required quantity shown in the parent's
                            // rqIPiQCol cell, minus the picked quantity of this line not yet
                            // receipted, floored at zero. For example, 10 required with open picks
                            // of 4 and 3 gives 3, while 10 required with open picks of 8 and 5
                            // gives 0.
                            var parentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").Value;
                            var frmParent = ConnectionHolder.Application.Forms.Item(parentFormUID).Items.Item("preRqIMtx");
                            Matrix matrixReq = (Matrix)frmParent.Specific;
                            // The cell text is parsed with the invariant culture, so a decimal
                            // comma in the cell makes Parse throw and selects the fallback below.
                            // The matrix row is addressed by U_LineNum.
                            var reqQty = (double)Double.Parse(matrixReq.GetCellSpecific("rqIPiQCol", reqLine.U_LineNum).Value, System.Globalization.CultureInfo.InvariantCulture);
                            var reqPickedQty = pickReceipt.PickedItems.Where(x => x.U_ReqItmLn == reqLine.U_LineNum && !x.U_Receipted.Equals("Y", StringComparison.InvariantCultureIgnoreCase)).Sum(c => c.U_Quantity);
                            batchData.Quantity = reqQty - reqPickedQty < 0 ? 0 : reqQty - reqPickedQty;
                        }
                        catch
                        {
                            // Fallback when the parent form or cell cannot be read: planned minus
                            // receipted minus picked, floored at zero. For example, 20 − 5 − 8
                            // gives 7, while 20 − 5 − 18 gives −3 and so 0.
                            batchData.Quantity = (reqLine.U_PlannedQty - reqLine.U_ReceiptedQty - reqLine.U_PickedQty) < 0 ? 0 : reqLine.U_PlannedQty - reqLine.U_ReceiptedQty - reqLine.U_PickedQty;
                        }
                        batchData.Revision = reqLine.U_RevisionCode;
                        batchData.RevisionDscRiption = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetRevisionName("", batchData.ItemCode, batchData.Revision);
                        // The MOR document number is looked up in @DORBEFEN_OMOR by the DocEntry
                        // stored in U_BaseEntry of the required line.
                        batchData.MorNumber = (QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocNum", "DocEntry", reqLine.U_BaseEntry)).ToString();
                        batchData.PickNumer = pickReceipt.DocNum.ToString();
                        // These static properties of GenerateBatchesForm are set just before the
                        // form is loaded, so the batch generator reads the values of this line and
                        // this parent form.
                        Forms.Custom.GenerateBatches.GenerateBatchesForm.Data = batchData;
                        Forms.Custom.GenerateBatches.GenerateBatchesForm.Whs = reqLine.U_DstWhsCode;
                        Forms.Custom.GenerateBatches.GenerateBatchesForm.ParentFormType = Forms.Custom.GenerateBatches.GenerateBatchesForm.ParentType.PickReceipt;
                        Forms.Custom.GenerateBatches.GenerateBatchesForm.ParentFormUID = itemEvent.FormUID;

                        var frm = FormDispatcher.Dispatch("DORBEFEN_BatchGenSP").LoadForm();
                        // Storing the child UID lets OnFormActivateAfter bring the generator to
                        // the front while it is open.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = frm.UniqueID;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// OnItemPressedBefore - loads batches of the clicked line and writes the selection back to the parent document
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only clicks on data rows of the items grid switch lines; negative rows are
                // skipped.
                if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
                {
                    // Batches of the previous row are saved before the new row's batches replace
                    // the batch grid. Clicking the same row again reloads it without saving first.
                    if (_lastSelectedRows.ContainsKey(itemEvent.FormUID) && _lastSelectedRows[itemEvent.FormUID] != itemEvent.Row)
                    {
                        PickReceiptHelper.SaveBatchesForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                    }
                    (itemEvent.CurrentForm.Items.Item("grdItms").Specific as SAPbouiCOM.Grid).Rows.SelectedRows.Add(itemEvent.Row);
                    PickReceiptHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, itemEvent.Row);
                    // The row is recorded only after loading, so the save above still used the old
                    // index.
                    _lastSelectedRows[itemEvent.FormUID] = itemEvent.Row;
                }
                // OK in update mode pushes the selector's changes into the parent document. This
                // requires that a row was clicked on this form, since _lastSelectedRows is indexed
                // directly.
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
                {
                    var parentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").Value;
                    var parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                    bool changeToUpdateMode = true;


                    try
                    {
                        // The parent form is frozen while it is rewritten and is unfrozen in the
                        // finally block on every path.
                        parentForm.Freeze(true);
                        if (!ValidateBeforeSaveBatches(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]))
                        {
                            changeToUpdateMode = false;
                            // Cancelling the OK press keeps the selector open, so the duplicate
                            // batches reported by the validation can be corrected.
                            SetBubbleEvent(false);
                            return;
                        }
                        PickReceiptHelper.SaveBatchesForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                    
                        var pickReceipt = (IPickReceipt)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");

                        // Required lines that already have a picked quantity are left as they are.
                        // Only filled lines with zero get the sum of their picked items'
                        // quantities.
                        foreach (var requiredItem in pickReceipt.RequiredItems)
                        {
                            if (requiredItem.U_PickedQty == 0 && (requiredItem as PickReceiptRequiredItems).IsRowFilled())
                            {
                                requiredItem.U_PickedQty = pickReceipt.PickedItems.Where(x => x.U_ReqItmLn == requiredItem.U_LineNum).Sum(q => q.U_Quantity);
                            }
                        }
                        // SetCurrentLine selects each required line in turn before its bin
                        // allocations are set.
                        for (int i = 0; i < pickReceipt.RequiredItems.Count; i++)
                        {
                            pickReceipt.RequiredItems.SetCurrentLine(i);
                            (pickReceipt.RequiredItems as PickReceiptRequiredItems).SetBinAllocations();
                        }
                        // The held document is written into the parent form. A new document is
                        // then read back from the parent and replaces the held one, so later
                        // events on this selector work on what the parent form now shows.
                        pickReceipt.LoadToForm(parentForm);
                        var pickReceiptControler = (IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                        pickReceiptControler.LoadFromForm(parentForm, true);
                        CylaLia.Core.UI.Tools.FormDataHolder.SetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo", pickReceiptControler);
                        ValidateIfRequiredPickedQtyAndPickedSelectedQuantitiesAreSame(itemEvent.CurrentForm, pickReceiptControler);
                    }
                    catch (Exception ex)
                    {
                        // On failure, the OK is cancelled and the selector stays in update mode.
                        // The flag makes the following after-event restore update mode again, and
                        // the error is rethrown with the same message and the original as inner
                        // exception.
                        changeToUpdateMode = false;
                        changetoFormModeUpdate = true;
                        SetBubbleEvent(false);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        throw new Exception(ex.Message, ex);
                    }
                    finally
                    {
                        parentForm.Freeze(false);
                        // The parent is only switched to update mode when the save got through and
                        // the parent was in OK mode.
                        if (changeToUpdateMode && parentForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }


                }
                // OK in OK mode closes the selector: its held document and row entry are dropped,
                // and the parent's AssgForm value is cleared.
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE && itemEvent.ItemUID == "1")
                {
                    CylaLia.Core.UI.Tools.FormDataHolder.Clear(itemEvent.CurrentForm.UniqueID);
                    _lastSelectedRows.Remove(itemEvent.CurrentForm.UniqueID);
                    var parentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").Value;
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentFormUID).DataSources.UserDataSources.Item("AssgForm").ValueEx = "";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Called after a successful save with the document just read back from the parent form. It
        /// reads the last clicked row, which the caller has already required to exist.
        /// </summary>
        private void ValidateIfRequiredPickedQtyAndPickedSelectedQuantitiesAreSame(SAPbouiCOM.Form currentForm, IPickReceipt pr)
        {
            var dtPickItms = currentForm.DataSources.DataTables.Item("dtPickItms");
            var lastSelectedRow = _lastSelectedRows[currentForm.UniqueID];
            int lineNum = dtPickItms.GetValue("LineNum", lastSelectedRow);

            // FirstOrDefault can return null here when no required line has this line number, and
            // the check is then skipped. A mismatch between the quantities only shows a
            // status bar warning and does not block the save.
            var requiredItem = pr.RequiredItems.FirstOrDefault(x => x.U_LineNum == lineNum);
            // This sum counts every picked item of the line, including receipted ones, unlike the
            // open-quantity sum in OnItemPressedAfter.
            if (requiredItem != null && requiredItem.U_PickedQty != pr.PickedItems.Where(x => x.U_ReqItmLn == lineNum).Sum(x => x.U_Quantity))
            {
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_RequiredPickedQtyIsNotEqualToSumOfPickedItemsQuantities"), BoMessageTime.bmt_Medium, false);
            }
        }

        /// <summary>
        /// Returns false when a batch number appears more than once among the batch rows not marked
        /// as receipted; receipted rows are not counted at all. The lineNum and held document are
        /// used only to name the item in the message.
        /// </summary>
        private bool ValidateBeforeSaveBatches(SAPbouiCOM.Form frm, int selectedRow)
        {
            bool validateReturn = true;
            var dtPickItms = frm.DataSources.DataTables.Item("dtPickItms");
            var dtBatches = frm.DataSources.DataTables.Item("dtBatches");
            int lineNum = dtPickItms.GetValue("LineNum", selectedRow);
            List<string> batchesNums = new List<string>();
            var pr = (IPickReceipt)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
            for (int i = 0; i < dtBatches.Rows.Count; i++)
            {
                string batch = dtBatches.GetValue("Batch", i);
                if (dtBatches.GetValue("Receipted", i) != "Y")
                {
                    // Each repeated occurrence reports its own error. For example, batches A, B,
                    // A, A on open rows give two messages and false. Two rows with an empty batch
                    // number also count as duplicates.
                    if (batchesNums.Contains(batch))
                    {
                        validateReturn = false;
                        var requiredItem = pr.RequiredItems.FirstOrDefault(p => p.U_LineNum == lineNum);
                        // When no required line matches, the message is shown with an empty item
                        // code.
                        string itemCode = requiredItem != null ? requiredItem.U_ItemCode : "";
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DuplicateBatchesOnReceipt", batch, itemCode),
                            BoMessageTime.bmt_Medium,
                            BoStatusBarMessageType.smt_Error);
                    }
                    batchesNums.Add(batch);
                }
            }
            return validateReturn;
        }

        /// <summary>
        /// OnValidateBefore
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.DataTable dataTableRow = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms");
                SAPbouiCOM.DataTable dataTableBatches = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBatches");
                SAPbouiCOM.Grid grdRow = (itemEvent.CurrentForm.Items.Item("grdItms").Specific as SAPbouiCOM.Grid);
                var grdBatch = (itemEvent.CurrentForm.Items.Item("grdBatches").Specific as SAPbouiCOM.Grid);
                // Nothing is recalculated unless an items row is selected in the grid.
                if (grdRow.Rows.SelectedRows != null && grdRow.Rows.SelectedRows.Count > 0)
                {
                    int selRow = grdRow.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder);
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        // With no batch rows, neither an empty row is added nor CreatedQty
                        // updated.
                        if (dataTableBatches.Rows.Count > 0)
                        {
                            //Sumujemy batche 
                            double s = 0.0;
                            bool containsZERO = false;
                            for (int i = 0; i < dataTableBatches.Rows.Count; i++)
                            {
                                double qty = dataTableBatches.GetValue("BatchQty", i);
                                s += qty;
                                // Any quantity of zero or below marks that an entry row is already
                                // present.
                                if (containsZERO is false && qty <= 0)
                                {
                                    containsZERO = true;
                                }
                            }


                            //jezeli nie ma w zaznaczonych badczhach zera, to dodajemy pusty wiersz
                            if (!containsZERO)
                            {
                                // For example, quantities 5 and 3 add a row and set CreatedQty to
                                // 8, while quantities 5 and 0 add no row and set CreatedQty to 5.
                                dataTableBatches.Rows.Add();
                                int row = dataTableBatches.Rows.Count - 1;
                                // The added row gets LineNum −1.
                                dataTableBatches.SetValue("LineNum", row, -1);
                            }

                            if (selRow > -1)
                            {
                                // CreatedQty of the selected items row becomes the sum of all
                                // batch quantities, including any negative ones.
                                dataTableRow.SetValue("CreatedQty", selRow, s);
                                string whsCode = dataTableRow.GetValue("WhsCode", selRow);
                            }
                        }
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// OnFormResizeAfter
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizing is skipped while the form is hidden.
                if (itemEvent.CurrentForm.Visible)
                {
                    var f = itemEvent.CurrentForm;
                    formresizer.Resize(ref f);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// OnMatrixLinkPressedBefore
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The BOM link only suppresses the default action when OpenBom reports that it
                // handled the link.
                if (itemEvent.ColUID == "ItemCode" && PickReceiptHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
                {
                    SetBubbleEvent(false);
                }
                if (itemEvent.ColUID == "ItemRev")
                {
                    PickReceiptHelper.OpenItemDetails(itemEvent.CurrentForm, itemEvent.Row);
                    SetBubbleEvent(false);
                }
                // Bin quantities need the last clicked items row. Without it, the user is told to
                // reopen the form and the link is cancelled.
                if (itemEvent.ColUID == "BinQty")
                {
                    if (_lastSelectedRows.ContainsKey(itemEvent.FormUID))
                    {
                        // The current batches are saved into the held document first, so the bin
                        // allocation form is filled from up-to-date data.
                        PickReceiptHelper.SaveBatchesForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                    }
                    else
                    {
                        ConnectionHolder.Application.SetStatusBarMessage((CylaLia.Core.Translations.Translation.GetTranslatedMessage("ReopenForm")), SAPbouiCOM.BoMessageTime.bmt_Medium, true);
                        SetBubbleEvent(false);
                        return;
                    }
                    SetBubbleEvent(false);
                    var pr = (IPickReceipt)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");
                    var installForm = new Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinAllocationsForm(Core.Connection.ConnectionHolder.Application);
                    installForm.SetPathToFormXML(
                            "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml");
                    var frm = installForm.LoadForm();
                    // The bin form's UID goes into udsChild so that activation of this form brings
                    // it back to the front.
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx = frm.UniqueID;

                    //fillBinForm
                    Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.FillBinAllocationForm(
                        frm,
                        pr,
                        BinManageType.Batches,
                        itemEvent.CurrentForm.UniqueID,
                        PickReceiptHelper.GetLineNumForSelectedPickLine(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]), itemEvent.Row);
                }
                // The batch details are opened for the item of the last clicked items row and the
                // batch in the clicked row. The default link action is cancelled in every case.
                if (itemEvent.ColUID == "Batch")
                {
                    if (_lastSelectedRows.ContainsKey(itemEvent.FormUID))
                    {
                        var dtPickItms = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms");
                        var dtBatches = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBatches");
                        string batch = dtBatches.GetValue("Batch", itemEvent.Row);
                        // A false result is reported as the batch not yet being added.
                        if (!UIBatchTools.OpenAdditionalBatchDetails(dtPickItms.GetValue("ItemCode", _lastSelectedRows[itemEvent.FormUID]), batch))
                        {
                            ConnectionHolder.Application.SetStatusBarMessage((CylaLia.Core.Translations.Translation.GetTranslatedMessage("BatchNotYetAdded")), SAPbouiCOM.BoMessageTime.bmt_Medium, true);
                        }
                    }
                    else
                    {
                        ConnectionHolder.Application.SetStatusBarMessage((CylaLia.Core.Translations.Translation.GetTranslatedMessage("ReopenForm")), SAPbouiCOM.BoMessageTime.bmt_Medium, true);
                    }
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// OnFormActivateAfter - brings an open child form to the front
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The udsChild lookup is outside the inner try, so a failure here is rethrown by
                // the outer handler.
                var formUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx;
                if (!String.IsNullOrEmpty(formUID))
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUID).Select();
                    SetBubbleEvent(false);
                }
                // ChildUID is only added when the generate button is first pressed, so any failure
                // reading or selecting it is ignored.
                try
                {
                    // When both child UIDs are set, the batch generator is selected last and ends
                    // up in front.
                    var batchFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                    if (!String.IsNullOrEmpty(batchFormUID))
                    {
                        SetBubbleEvent(false);
                        CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(batchFormUID).Select();
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// OnValidateAfter
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a real change of a batch quantity triggers the save, default bins and
                // reload cycle.
                if (itemEvent.ColUID == "BatchQty" && itemEvent.ItemChanged)
                {
                    if (_lastSelectedRows.ContainsKey(itemEvent.FormUID))
                    {
                        try
                        {
                            itemEvent.CurrentForm.Freeze(true);
                            Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid;
                            // The cell focus is captured before the reload rebuilds the batch grid
                            // and is restored afterwards, so editing continues in the same cell.
                            var pos = grid.GetCellFocus();
                            // The order matters: batches are saved to the document, default bin
                            // allocations are then created for them, and the batch grid is
                            // reloaded from the result.
                            PickReceiptHelper.SaveBatchesForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                            PickReceiptHelper.CreateDefaultBinAllocationsForBatchItems(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                            PickReceiptHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                            grid.SetCellFocus(pos.rowIndex, pos.ColumnIndex);

                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
