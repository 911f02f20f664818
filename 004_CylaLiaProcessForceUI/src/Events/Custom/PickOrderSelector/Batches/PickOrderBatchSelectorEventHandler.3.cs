/*
 * Handles item events for the pick order batch selector form, keeping per form UID the row last
 * pressed in grdItms as the current pick line. Pressing a grdItms row loads that line's batches
 * and records the row, and most other handlers here check for that entry and do nothing until it
 * exists. Pressing "1" in update mode writes batch picks into the pick order stored in
 * FormDataHolder under "pOrderUdo", loads it onto the parent form named in udsFather, then
 * replaces the stored object with one reread from that parent. A bin allocation child form's UID
 * is kept in udsChild, so activating this form hands focus to the child.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding.Dto;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ActionTypes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.BinAllocations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_POrdBtchSel")]
    internal class PickOrderBatchSelectorEventHandler : ApplicationItemEvent
    {
        public PickOrderBatchSelectorEventHandler()
        {
            // Keyed by form UID, valued with a grdItms row index, so several open selector forms
            // keep separate pick-line selections.
            _lastItemsSelectedRowids = new Dictionary<string, int>();
            // Builds the resize layout once per handler; any exception from loading it is
            // rethrown, so construction fails.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // Concatenates the working directory with a forward-slash relative path, so the
                // result depends on Environment.CurrentDirectory at construction time; for example
                // "C:\App" gives "C:\App/UI/Forms/Custom/...".
                formresizer =
                    new FormResizeInfo(string.Concat(Environment.CurrentDirectory,
                        "/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorForm.xml"));
            }
            catch
            {
                // The bare throw rethrows with the original stack trace, so this try/catch, like
                // the others in this class, does not change behaviour.
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs on click-before for the right copy button, ahead of OnItemPressedAfter
                // calling SelectBatchForPick for the same row, so the helper is called before that
                // selection happens.
                if (itemEvent.ItemUID == "btnCpyRght" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                {
                    PickOrderHelper.RememberActiveCellForBatchForPick(itemEvent.CurrentForm,
                        _lastItemsSelectedRowids[itemEvent.FormUID]);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Static, so shared by every handler instance and every open form; it stays empty until
        /// ReloadAutoSelectButton is called with initialize set to true.
        /// </summary>
        internal static string AutoSelectCaption = string.Empty;

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "AutoSelect" && itemEvent.ItemChanged)
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraw while the helper changes the grids and the combo
                        // list is rebuilt; the finally block unfreezes even when either step
                        // throws.
                        form.Freeze(true);
                        ButtonCombo btn = form.Items.Item("AutoSelect").Specific;


                        // Only the "All" value acts, and only once a pick line has been selected;
                        // Trim lets a value padded with spaces still match.
                        if (btn.Selected.Value.Trim() == "All" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                            PickOrderHelper.AutoSelectAllgatches(itemEvent.CurrentForm,
                                _lastItemsSelectedRowids[itemEvent.FormUID]);

                        // Runs after every changed selection, whether or not "All" was acted on,
                        // putting the stored caption back and rebuilding the one-entry list.
                        ReloadAutoSelectButton(btn);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// With initialize true, captures the button's current caption for later restores;
        /// otherwise writes that stored caption back. In both cases the value list ends with
        /// exactly one entry, "All", whose description comes from the translation lookup.
        /// </summary>
        internal static void ReloadAutoSelectButton(ButtonCombo btn, bool initialize = false)
        {
            try
            {
                if (initialize)
                    AutoSelectCaption = btn.Caption;
                else
                    btn.Caption = AutoSelectCaption;
                while (btn.ValidValues.Count != 0) ((IValidValues) btn.ValidValues).Remove(0, BoSearchKey.psk_Index);
                btn.ValidValues.Add("All", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSelectorAutoSelectAll"));
            }
            catch
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Pressed-before swaps in the "2" image for both copy buttons; OnItemPressedAfter
                // restores the plain image once the press completes.
                if (itemEvent.ItemUID == "btnCpyLeft")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture =
                        Path.Combine(Environment.CurrentDirectory, @"UI\Images\left2.bmp");
                    // Removing a batch from the pick happens before the press completes, whereas
                    // the right button adds its batch only in the after handler.
                    if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                        PickOrderHelper.RemoveSelectedBatchFromPick(itemEvent.CurrentForm,
                            _lastItemsSelectedRowids[itemEvent.FormUID]);
                }

                if (itemEvent.ItemUID == "btnCpyRght")
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture =
                        Path.Combine(Environment.CurrentDirectory, @"UI\Images\right2.bmp");

                // Negative rows are ignored, so pressing outside a data row selects nothing.
                if (itemEvent.ItemUID == "grdBatches" && itemEvent.Row > -1)
                    (itemEvent.CurrentForm.Items.Item("grdBatches").Specific as Grid).Rows.SelectedRows.Add(
                        itemEvent.Row);

                if (itemEvent.ItemUID == "grdBtch" && itemEvent.Row > -1)
                    (itemEvent.CurrentForm.Items.Item("grdBtch").Specific as Grid).Rows.SelectedRows.Add(
                        itemEvent.Row);

                if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
                {
                    (itemEvent.CurrentForm.Items.Item("grdItms").Specific as Grid).Rows.SelectedRows.Add(
                        itemEvent.Row);
                    // Batches for the pressed line are loaded before the row is recorded, so if
                    // loading throws, the previous pick line stays current.
                    PickOrderHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, itemEvent.Row, true);
                    // This is the only place a form's entry is written. Every handler that reads
                    // _lastItemsSelectedRowids[FormUID] does nothing until a row in grdItms has
                    // been pressed on that form.
                    _lastItemsSelectedRowids[itemEvent.FormUID] = itemEvent.Row;
                }

                // Order matters: picks are written to the object first, bin allocations are filled
                // from it, quantities are validated, and only then is the object loaded onto the
                // parent form.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    PickOrderHelper.UpdatePickedQtyOnPickOrder(itemEvent.CurrentForm,
                        UpdatePickItemsType.BatchesOnly);
                    // udsFather holds the UID of the form that opened this selector, and that form
                    // receives the updated pick order.
                    var formUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").ValueEx;
                    var parentForm = ConnectionHolder.Application.Forms.Item(formUid);
                    API.Documents.PickOrder.IPickOrder pOrder = FormDataHolder.GetResource(itemEvent.FormUID, "pOrderUdo");
                    try
                    {
                        parentForm.Freeze(true);
                        PickOrderHelper.FillBinLocationAllocations(pOrder);
                        try
                        {
                            (pOrder as API.Documents.PickOrder.PickOrder).ValidatePickedItemsQuantity();
                        }
                        catch (Exception ex)
                        {
                            // A validation failure is shown only as a short status-bar warning and
                            // does not stop the load onto the parent form.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Warning);
                        }

                        ((UIUDOBean) pOrder).LoadToForm(parentForm);
                        // A fresh object read back from the parent form replaces the stored one,
                        // so later edits in this selector start from what the parent now shows.
                        API.Documents.PickOrder.IPickOrder uiuDoBean =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);
                        ((UIUDOBean) uiuDoBean).LoadFromForm(parentForm);
                        FormDataHolder.SetResource(itemEvent.FormUID, "pOrderUdo", uiuDoBean);
                    }
                    finally
                    {
                        parentForm.Freeze(false);
                    }

                    // Only a parent in OK mode is switched to update mode, marking it as changed
                    // so the user must save it; a parent in any other mode keeps its mode.
                    if (parentForm.Mode == BoFormMode.fm_OK_MODE)
                        parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                
                // Pressing "1" in OK mode clears every FormDataHolder resource for this form UID,
                // including pOrderUdo; the pick-line entry in _lastItemsSelectedRowids is not
                // removed here.
                if(itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    FormDataHolder.Clear(itemEvent.FormUID);
                    
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Events are accepted only when they come from a form of this type, the same
                // string given to EnableEvent.
                var bubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_POrdBtchSel";
                return bubbleEvent;
            }
            catch
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Restores the normal images set to their pressed variants in OnItemPressedBefore.
                if (itemEvent.ItemUID == "btnCpyLeft")
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture =
                        Path.Combine(Environment.CurrentDirectory, @"UI\Images\left.bmp");
                if (itemEvent.ItemUID == "btnCpyRght")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture =
                        Path.Combine(Environment.CurrentDirectory, @"UI\Images\right.bmp");
                    if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                        PickOrderHelper.SelectBatchForPick(itemEvent.CurrentForm,
                            _lastItemsSelectedRowids[itemEvent.FormUID]);
                }

                // Pressing the AutoSelect button itself runs AutoSelectBatchForPick, whereas
                // choosing "All" from its list runs AutoSelectAllgatches in OnComboSelectAfter.
                if (itemEvent.ItemUID == "AutoSelect" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                    PickOrderHelper.AutoSelectBatchForPick(itemEvent.CurrentForm,
                        _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Hidden forms are skipped, and the layout loaded in the constructor is applied to
                // the visible form.
                if (itemEvent.CurrentForm.Visible)
                {
                    var appForm = itemEvent.CurrentForm;
                    formresizer.Resize(ref appForm);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Although any grdBatches cell passes the outer test, the inner test requires
                // column OnPor, so only OnPor data rows in either grid open the report.
                if (itemEvent.ItemUID == "grdBatches" || (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "OnPor"))
                    if (itemEvent.ColUID == "OnPor" && itemEvent.Row >= 0 && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                        OpenAllocatedOnPickOrder(itemEvent.ItemUID, itemEvent.CurrentForm, itemEvent.Row);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the batch from the pressed row of the grid's data table, and takes item code and
        /// warehouse from grdItms at the stored pick-line row. It then opens the report form with
        /// them, so the caller must ensure the form has an entry in _lastItemsSelectedRowids.
        /// </summary>
        public void OpenAllocatedOnPickOrder(string itemUid, Form form, int row)
        {
            try
            {
                var parentDataTableId = itemUid == "grdBtch" ? "dtBinBat" : "dtBatches";
                var parentData = form.DataSources.DataTables.Item(parentDataTableId);
                string batch = parentData.GetValue("Batch", row);
                var binAbsEntry = -1;
                // -1 stands for no bin when the press came from grdBatches; only grdBtch rows
                // carry BinAbs.
                if (itemUid == "grdBtch") binAbsEntry = parentData.GetValue("BinAbs", row);

                var pickDataTable = form.DataSources.DataTables.Item("dtPickItms");
                var gridPick = (Grid) form.Items.Item("grdItms").Specific;
                // form.UniqueID is the key here, matching the FormUID that the caller checked
                // before calling.
                string itemCode = gridPick.DataTable.GetValue("ItemCode", _lastItemsSelectedRowids[form.UniqueID]);
                string whsCode = gridPick.DataTable.GetValue("WhsCode", _lastItemsSelectedRowids[form.UniqueID]);

                var addForm = new PickOrderBatchSelectorOnPorReportForm(ConnectionHolder.Application);
                addForm.SetPathToFormXML(
                    "UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
                var sapUiApplicationForm = addForm.LoadForm();
                addForm.PopulateResults(sapUiApplicationForm, itemCode, whsCode, batch, binAbsEntry);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Each branch reads one value from the pressed row and opens a related form; when the
        /// opener returns true, bubbling is stopped so the default link action does not also run.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Opening the BOM needs no selected pick line, unlike the batch branches below.
                if (itemEvent.ItemUID == "grdItms" && itemEvent.ColUID == "ItemCode")
                    if (PickOrderHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
                        SetBubbleEvent(false);

                if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "Batch" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                {
                    var form = itemEvent.CurrentForm;
                    var parentDt = form.DataSources.DataTables.Item("dtBatches");
                    string batch = parentDt.GetValue("Batch", itemEvent.Row);
                    // The batch string is already copied out, so the data table's COM reference
                    // can be released before the form is opened.
                    Marshal.ReleaseComObject(parentDt);
                    if (PickOrderHelper.OpenAdditionalBatchForm(form, batch,
                            _lastItemsSelectedRowids[itemEvent.FormUID]))
                        SetBubbleEvent(false);
                }

                if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "SysNum" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                {
                    var form = itemEvent.CurrentForm;
                    var parentDt = form.DataSources.DataTables.Item("dtBatches");
                    string batch = parentDt.GetValue("Batch", itemEvent.Row);
                    Marshal.ReleaseComObject(parentDt);
                    if (PickOrderHelper.OpenSapBatchDetailForm(form, batch,
                            _lastItemsSelectedRowids[itemEvent.FormUID]))
                        SetBubbleEvent(false);
                }

                if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "Batch" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                {
                    var form = itemEvent.CurrentForm;
                    var parentDt = form.DataSources.DataTables.Item("dtBinBat");
                    string batch = parentDt.GetValue("Batch", itemEvent.Row);
                    Marshal.ReleaseComObject(parentDt);
                    if (PickOrderHelper.OpenAdditionalBatchForm(form, batch,
                            _lastItemsSelectedRowids[itemEvent.FormUID]))
                        SetBubbleEvent(false);
                }

                if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "SysNum" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                {
                    var form = itemEvent.CurrentForm;
                    var parentDt = form.DataSources.DataTables.Item("dtBinBat");
                    string batch = parentDt.GetValue("Batch", itemEvent.Row);
                    Marshal.ReleaseComObject(parentDt);
                    if (PickOrderHelper.OpenSapBatchDetailForm(form, batch,
                            _lastItemsSelectedRowids[itemEvent.FormUID]))
                        SetBubbleEvent(false);
                }

                // Opening bin master data depends only on the bin code, so no pick line is
                // required.
                if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "BinCode")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBinBat");
                    var binCode = (string) dt.GetValue("BinCode", itemEvent.Row);
                    Marshal.ReleaseComObject(dt);
                    if (BinTools.OpenBinMasterData(binCode))
                        SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "Batch" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                {
                    var form = itemEvent.CurrentForm;
                    var dt = form.DataSources.DataTables.Item("dtSelBtn");
                    var batch = (string) dt.GetValue("Batch", itemEvent.Row);
                    Marshal.ReleaseComObject(dt);
                    if (PickOrderHelper.OpenAdditionalBatchForm(form, batch,
                            _lastItemsSelectedRowids[itemEvent.FormUID]))
                        SetBubbleEvent(false);
                }

                if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "BinCode")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSelBtn");
                    var binCode = (string) dt.GetValue("BinCode", itemEvent.Row);
                    Marshal.ReleaseComObject(dt);
                    if (BinTools.OpenBinMasterData(binCode))
                        SetBubbleEvent(false);
                }

                // Any grid column named BinAlloc opens the bin allocation form for the row that
                // was pressed, against the pick line last selected in grdItms. Bubbling is always
                // suppressed once a pick line has been selected.
                if (itemEvent.ColUID == "BinAlloc" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                {
                    API.Documents.PickOrder.IPickOrder pOrderUdo =
                        FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");
                    // The new form's UID is written into udsChild so OnFormActivateAfter can bring
                    // the child forward when this form is activated.
                    var frm = new PickOrderBinAllocationForm(ConnectionHolder.Application);
                    
                    frm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                    var binForm = frm.LoadForm();
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx =
                        binForm.UniqueID;
                    // The pick order object, the parent UID, the line number of the selected pick
                    // line and the pressed row are passed so the allocation form works against
                    // that line.
                    PickOrderBinController.FillBinAllocationForm(binForm, pOrderUdo, BinManageType.Batches,
                        itemEvent.CurrentForm.UniqueID,
                        PickOrderHelper.GetLineNumForSelectedPickLine(itemEvent.CurrentForm,
                            _lastItemsSelectedRowids[itemEvent.FormUID]), itemEvent.Row);

                    SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While udsChild holds a UID, activating this form selects the child instead and
                // stops bubbling; udsChild is not cleared here, so the redirect repeats on every
                // activation.
                var childFormId = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx;

                if (!string.IsNullOrEmpty(childFormId))
                {
                    ConnectionHolder.Application.Forms.Item(childFormId).Select();
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
