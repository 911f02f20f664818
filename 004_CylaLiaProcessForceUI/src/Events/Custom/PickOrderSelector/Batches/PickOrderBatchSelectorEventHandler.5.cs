/*
 * Handles UI events for the batch-selection form of a pick order; the EnableEvent attribute and
 * HandleEvent both tie it to form type DORBEFEN_POrdBtchSel. Pressing a row in the items grid
 * loads that line's batches and records the row per form in _lastItemsSelectedRowids. The copy
 * buttons, auto-select, link handlers and the OnPor report then read that row to know which pick
 * line they act on, so a row must be pressed before any of them. Confirming with button 1 in
 * update mode writes picked quantities back, loads the pick order held in FormDataHolder into the
 * father form, and replaces the held object with one re-read from that form. A bin allocation
 * child form's UID is kept in udsChild, so activating this form hands focus back to the child.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.BinAllocations;
using CylaLia.ProcessForce.UI.Events.AttributeHandler;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
using System.IO;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_POrdBtchSel")]
    internal partial class PickOrderBatchSelectorEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Starts with an empty per-form row map and loads the resize layout, so the layout XML
        /// must be readable when the handler is constructed.
        /// </summary>
        public PickOrderBatchSelectorEventHandler()
        {
            // Keyed by form UID, so several open selector forms each keep their own items row. A
            // form whose items grid was never pressed has no key, and every indexer lookup below
            // then throws KeyNotFoundException.
            _lastItemsSelectedRowids = new Dictionary<string, int>();
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// The layout path is built from the process's current directory, not the assembly
        /// location. Any failure is rethrown unchanged with its stack trace, so a missing or bad
        /// file makes construction fail.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                formresizer = new Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory +
                    "/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorForm.xml");
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only the right copy button reacts here, passing the last selected items row to
        /// RememberActiveCellForBatchForPick; the copy itself runs later in OnItemPressedAfter.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "btnCpyRght")
                    PickOrderHelper.RememberActiveCellForBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reacts only when the user actually chose a value in the AutoSelect combo button. The
        /// form is frozen so the bulk selection redraws once, and the finally block unfreezes it
        /// even if the helper throws.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "AutoSelect" && itemEvent.ItemChanged)
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ButtonCombo btn = form.Items.Item("AutoSelect").Specific;
                        // Only the All entry triggers selection. Whatever was chosen, the combo is
                        // rebuilt afterwards so its caption and single entry return to their
                        // starting state.
                        if (btn.Selected.Value.Trim() == "All")
                            PickOrderHelper.AutoSelectAllgatches(itemEvent.CurrentForm,
                                _lastItemsSelectedRowids[itemEvent.FormUID]);
                        ReloadAutoSelectButton(btn);
                    }
                    finally { form.Freeze(false); }
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// With initialize true, the button's current caption is captured into the static
        /// AutoSelectCaption; otherwise that stored caption is written back, replacing whatever a
        /// selection put there. In both cases every valid value is removed and the single
        /// translated All entry is added.
        /// </summary>
        internal static void ReloadAutoSelectButton(ButtonCombo btn, bool initialize = false)
        {
            try
            {
                if (initialize)
                {
                    AutoSelectCaption = btn.Caption;
                }
                else
                {
                    btn.Caption = AutoSelectCaption;
                }
                // Removes by index 0 while the count is non-zero, because the list shifts down
                // after each removal; removing by a rising index would skip entries.
                while (btn.ValidValues.Count != 0)
                    btn.ValidValues.Remove(0, BoSearchKey.psk_Index);

                btn.ValidValues.Add("All", Translation.GetTranslatedMessage("DORBEFEN_PORSelectorAutoSelectAll"));
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The caption is static, so it is shared by every form served by this handler. It stays
        /// empty until ReloadAutoSelectButton runs with initialize true, and restoring before then
        /// writes an empty caption.
        /// </summary>
        static PickOrderBatchSelectorEventHandler()
        {
            AutoSelectCaption = string.Empty;
        }

        /// <summary>
        /// Runs before the form's own handling of the press. Each check below is independent and
        /// keyed on the item UID, and for button 1 also on the form mode.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The copy buttons show a pressed image here and their normal image in
                // OnItemPressedAfter. The left button removes the selected batch at this stage,
                // while the right button copies only in the after handler.
                if (itemEvent.ItemUID == "btnCpyLeft")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\left2.bmp");
                    PickOrderHelper.RemoveSelectedBatchFromPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                }
                if (itemEvent.ItemUID == "btnCpyRght")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\right2.bmp");
                }

                // Row -1 is the column header, so only data rows are added to the grid's
                // selection.
                if (itemEvent.ItemUID == "grdBatches" && itemEvent.Row > -1)
                {
                    (itemEvent.CurrentForm.Items.Item("grdBatches").Specific as Grid).Rows.SelectedRows.Add(itemEvent.Row);
                }
                if (itemEvent.ItemUID == "grdBtch" && itemEvent.Row > -1)
                {
                    var grd = (itemEvent.CurrentForm.Items.Item("grdBtch").Specific as Grid);
                    grd.Rows.SelectedRows.Add(itemEvent.Row);
                }
                // Pressing an items row loads its batches and makes it the current pick line for
                // every later action on this form. The row is stored only after loading succeeds,
                // so if loading throws the previous row stays current.
                if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
                {
                    var grd = (itemEvent.CurrentForm.Items.Item("grdItms").Specific as Grid);
                    grd.Rows.SelectedRows.Add(itemEvent.Row);

                    PickOrderHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, itemEvent.Row, true);
                    _lastItemsSelectedRowids[itemEvent.FormUID] = itemEvent.Row;
                }
                // Only in update mode are the batch picks written back to the pick order. In OK
                // mode the second check below just drops the resources held for this form.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    PickOrderHelper.UpdatePickedQtyOnPickOrder(itemEvent.CurrentForm, Helpers.UpdatePickItemsType.BatchesOnly);

                    // udsFather holds the UID of the form that opened this selector. The held pick
                    // order gets its bin allocations filled and is loaded into that form while it
                    // is frozen.
                    var fatherFormUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").ValueEx;
                    var fatherForm = ConnectionHolder.Application.Forms.Item(fatherFormUid);
                    var pickOrder = FormDataHolder.GetResource(itemEvent.FormUID, "pOrderUdo") as API.Documents.PickOrder.IPickOrder;
                    try
                    {
                        fatherForm.Freeze(true);
                        PickOrderHelper.FillBinLocationAllocations(pickOrder);
                        (pickOrder as API.Core.UIUDOBean).LoadToForm(fatherForm);

                        // A fresh pick order is read back from the father form and stored under
                        // pOrderUdo. Later work on this form therefore uses the state the father
                        // form now shows, not the object just written.
                        var tmp = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;
                        (tmp as UIUDOBean).LoadFromForm(fatherForm);

                        FormDataHolder.SetResource(itemEvent.FormUID, "pOrderUdo", tmp);

                    }
                    finally
                    {
                        fatherForm.Freeze(false);
                    }
                    // Moving the father from OK to update mode marks it as changed, so the user
                    // still has to save it there; a father in any other mode keeps that mode.
                    if (fatherForm.Mode == BoFormMode.fm_OK_MODE)
                        fatherForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    // Drops the resources held under this form's UID.
                    FormDataHolder.Clear(itemEvent.FormUID);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Accepts only events whose form type equals the one named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_POrdBtchSel";
        }

        /// <summary>
        /// Restores the normal copy button images and, for the right button, copies the selected
        /// batch to the current items row. The AutoSelect branch runs on every press of that item,
        /// separately from the combo selection handled in OnComboSelectAfter.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "btnCpyLeft")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\left.bmp");
                }
                if (itemEvent.ItemUID == "btnCpyRght")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\right.bmp");
                    PickOrderHelper.SelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                }
                if (itemEvent.ItemUID == "AutoSelect")
                    PickOrderHelper.AutoSelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            catch (System.Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// Resizing is skipped while the form is hidden. The form goes into a local variable
        /// because Resize takes it by reference.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CurrentForm.Visible)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    formresizer.Resize(ref form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // By C# precedence this reads as grdBatches OR (grdBtch AND OnPor); the inner
                // check then requires the OnPor column and a data row for both grids.
                if (itemEvent.ItemUID == "grdBatches" || itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "OnPor")
                {
                    if (itemEvent.ColUID == "OnPor" && itemEvent.Row >= 0)
                        OpenAllocatedOnPickOrder(itemEvent.ItemUID, itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the batch from dtBinBat for grdBtch, or from dtBatches otherwise, and the bin
        /// AbsEntry only for bin rows. It then opens a report for that batch with the item and
        /// warehouse of the remembered items row. Example: row 2 of grdBtch passes that row's Batch
        /// and BinAbs, while a grdBatches row passes binAbsEntry -1.
        /// </summary>
        public void OpenAllocatedOnPickOrder(string itemUid, SAPbouiCOM.Form form, int row)
        {
            var isBinBatch = itemUid == "grdBtch";

            DataTable dt;
            if (isBinBatch)
                dt = form.DataSources.DataTables.Item("dtBinBat");
            else
                dt = form.DataSources.DataTables.Item("dtBatches");

            string batchNum = dt.GetValue("Batch", row);

            int binAbsEntry = -1;
            if (isBinBatch)
                binAbsEntry = dt.GetValue("BinAbs", row);

            DataTable dtLine = form.DataSources.DataTables.Item("dtPickItms");
            Grid grdLine = form.Items.Item("grdItms").Specific;

            // Values come from the grid's bound DataTable at the remembered row, so the report
            // refers to the pick line whose batches are shown.
            string itemCode = grdLine.DataTable.GetValue("ItemCode", _lastItemsSelectedRowids[form.UniqueID]);
            string warehouseCode = grdLine.DataTable.GetValue("WhsCode", _lastItemsSelectedRowids[form.UniqueID]);

            // Each double-click opens a new report form. The XML path here is relative, unlike the
            // resize layout path, which is built from the current directory.
            var frm = new PickOrderBatchSelectorOnPorReportForm(ConnectionHolder.Application);
            frm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
            var reportForm = frm.LoadForm();
            frm.PopulateResults(reportForm, itemCode, warehouseCode, batchNum, binAbsEntry);
        }

        /// <summary>
        /// Each branch turns a link arrow press into a helper call. The default link action is
        /// cancelled with SetBubbleEvent(false) only when the helper returns true; otherwise
        /// default handling goes on.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grdItms" && itemEvent.ColUID == "ItemCode")
                {
                    if (ProcessForce.UI.Events.Helpers.PickOrderHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
                        SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "Batch")
                {
                    var form = itemEvent.CurrentForm;
                    var dt = form.DataSources.DataTables.Item("dtBatches");
                    // The DataTable COM wrapper is released right after the one value is read, so
                    // wrappers do not pile up across link presses; the value must be read before
                    // the release.
                    var batchNum = (string) dt.GetValue("Batch", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dt);
                    if (ProcessForce.UI.Events.Helpers.PickOrderHelper.OpenAdditionalBatchForm(form, batchNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                        SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "SysNum")
                {
                    var form = itemEvent.CurrentForm;
                    var dt = form.DataSources.DataTables.Item("dtBatches");
                    var sysNum = (string) dt.GetValue("Batch", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dt);
                    if (ProcessForce.UI.Events.Helpers.PickOrderHelper.OpenSapBatchDetailForm(form, sysNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                        SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "Batch")
                {
                    var form = itemEvent.CurrentForm;
                    var dt = form.DataSources.DataTables.Item("dtBinBat");
                    var batchNum = (string) dt.GetValue("Batch", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dt);
                    if (ProcessForce.UI.Events.Helpers.PickOrderHelper.OpenAdditionalBatchForm(form, batchNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                        SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "SysNum")
                {
                    var form = itemEvent.CurrentForm;
                    var dt = form.DataSources.DataTables.Item("dtBinBat");
                    var sysNum = (string) dt.GetValue("Batch", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dt);
                    if (ProcessForce.UI.Events.Helpers.PickOrderHelper.OpenSapBatchDetailForm(form, sysNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                        SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "BinCode")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBinBat");
                    var binCode = (string) dt.GetValue("BinCode", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dt);
                    if (BinTools.OpenBinMasterData(binCode))
                        SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "Batch")
                {
                    var form = itemEvent.CurrentForm;
                    var dt = form.DataSources.DataTables.Item("dtSelBtn");
                    var batchNum = (string)dt.GetValue("Batch", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dt);
                    if (ProcessForce.UI.Events.Helpers.PickOrderHelper.OpenAdditionalBatchForm(form, batchNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                        SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "BinCode")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSelBtn");
                    var binCode = (string)dt.GetValue("BinCode", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dt);
                    if (BinTools.OpenBinMasterData(binCode))
                        SetBubbleEvent(false);
                }
                // Matches the BinAlloc column in any grid of this form. The new form's UID goes
                // into udsChild before it is filled, so OnFormActivateAfter can keep focus on it.
                // The pick line number comes from the remembered items row, and default handling
                // is always cancelled.
                if (itemEvent.ColUID == "BinAlloc")
                {
                    var pOrder = (API.Documents.PickOrder.IPickOrder) FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");
                    var binAllocationForm = new PickOrderBinAllocationForm(ConnectionHolder.Application);
                    binAllocationForm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                    var form = binAllocationForm.LoadForm();
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx = form.UniqueID;
                    PickOrderBinController.FillBinAllocationForm(form, pOrder, BinManageType.Batches,
                        itemEvent.CurrentForm.UniqueID, PickOrderHelper.GetLineNumForSelectedPickLine(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]), itemEvent.Row);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// While udsChild holds a form UID, every activation of this form brings that child forward
        /// and stops the event. An empty value leaves activation alone.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var uid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx;
            if (string.IsNullOrEmpty(uid))
                return;
            ConnectionHolder.Application.Forms.Item(uid).Select();
            SetBubbleEvent(false);
        }
    }
}
