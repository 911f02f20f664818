/*
 * Handles the item events of the pick order batch selector form, whose form type is matched in
 * HandleEvent. The instance field _lastItemsSelectedRowids maps each open form's UID to the items
 * grid row last pressed. That row is written when an items row is pressed and read by the copy
 * buttons, auto-select, link arrows and the allocation report. The static AutoSelectCaption holds
 * the auto-select button's caption, so ReloadAutoSelectButton can restore it after each selection.
 * Pressing the form's "1" button in update mode writes batch picks into the pick order held in
 * FormDataHolder, loads that order into the parent form, and stores a fresh copy read back from
 * the parent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Properties;
using CylaLia.ProcessForce.Tools.BinAllocations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_POrdBtchSel")]
    partial class PickOrderBatchSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with no remembered rows, so any handler that reads the map for a form needs an
        /// items row on that form to have been pressed first.
        /// </summary>
        public PickOrderBatchSelectorEventHandler()
        {
            _lastItemsSelectedRowids = new Dictionary<string, int>();
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Builds the resize layout from the form's XML definition under the working directory.
        /// OnFormResizeAfter uses it.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorForm.xml");
        }

        /// <summary>
        /// The active cell is captured on click, before the item-pressed events of the same button
        /// run. SelectBatchForPick then works on the cell the user was in.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "btnCpyRght")
                    PickOrderHelper.RememberActiveCellForBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reacts only to a real change of the auto-select combo's value.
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
                        // Freezing stops the form from redrawing while rows and the combo are
                        // rebuilt. The finally block unfreezes it even if the helper throws.
                        form.Freeze(true);
                        ButtonCombo autoSelectCombo = form.Items.Item("AutoSelect").Specific;


                        // The value is trimmed before the test, so padding around "All" still
                        // triggers the select-all path.
                        if (autoSelectCombo.Selected.Value.Trim() == "All")
                            PickOrderHelper.AutoSelectAllgatches(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                        // Runs after any change, not only "All", so the combo always returns to
                        // its plain caption and single entry.
                        ReloadAutoSelectButton(autoSelectCombo);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// With initialize set, records the button's current caption as the one to restore later.
        /// Otherwise it writes that stored caption back. Before the first initializing call, the
        /// stored caption is the empty string set by the static constructor.
        /// </summary>
        internal static void ReloadAutoSelectButton(ButtonCombo btn, bool initialize = false)
        {
            if (initialize)
            {
                AutoSelectCaption = btn.Caption;
            }
            else
                btn.Caption = AutoSelectCaption;

            while (btn.ValidValues.Count != 0) btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            // After the rebuild the combo holds exactly one value, "All", with a translated
            // description.
            btn.ValidValues.Add("All", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSelectorAutoSelectAll"));

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The left and right arrows are picture boxes: the pressed image is shown here and
                // the normal image is put back in OnItemPressedAfter. Removing a batch happens
                // before the press completes, while adding one happens after.
                if (itemEvent.ItemUID == "btnCpyLeft")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\left2.bmp");
                    PickOrderHelper.RemoveSelectedBatchFromPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                }

                if (itemEvent.ItemUID == "btnCpyRght")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\right2.bmp");

                }


                // A row of -1 is the column header, so header presses select nothing.
                if (itemEvent.ItemUID == "grdBatches" && itemEvent.Row > -1)
                {
                    (itemEvent.CurrentForm.Items.Item("grdBatches").Specific as Grid).Rows.SelectedRows.Add(itemEvent.Row);
                }
                if (itemEvent.ItemUID == "grdBtch" && itemEvent.Row > -1)
                {
                    (itemEvent.CurrentForm.Items.Item("grdBtch").Specific as Grid).Rows.SelectedRows.Add(itemEvent.Row);
                }
                // The batches for the pressed line are loaded first, using the row passed in
                // directly. The row is then remembered for this form, and later batch actions
                // apply to that line.
                if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
                {
                    (itemEvent.CurrentForm.Items.Item("grdItms").Specific as Grid).Rows.SelectedRows.Add(itemEvent.Row);
                    PickOrderHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, itemEvent.Row, true);
                    _lastItemsSelectedRowids[itemEvent.FormUID] = itemEvent.Row;
                }
                // In update mode, "1" pushes the batch picks back to the parent pick order form
                // before the event goes on.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    PickOrderHelper.UpdatePickedQtyOnPickOrder(itemEvent.CurrentForm, UpdatePickItemsType.BatchesOnly);
                    //something changed
                    var parentUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").ValueEx;
                    var parentForm = ConnectionHolder.Application.Forms.Item(parentUid);
                    // The pick order object is shared through FormDataHolder under the key
                    // "pOrderUdo" for this selector form's UID.
                    IPickOrder po = FormDataHolder.GetResource(itemEvent.FormUID, "pOrderUdo");
                    try
                    {
                        parentForm.Freeze(true);
                        // Bin allocations are filled into the order before it is loaded, so the
                        // parent form shows them too.
                        PickOrderHelper.FillBinLocationAllocations(po);
                        (po as UIUDOBean).LoadToForm(parentForm);
                        // A new document is read back from the parent form and replaces the stored
                        // one. Later reads of "pOrderUdo" then see the state the parent form now
                        // displays.
                        IPickOrder poNew = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);
                        (poNew as UIUDOBean).LoadFromForm(parentForm);
                        FormDataHolder.SetResource(itemEvent.FormUID, "pOrderUdo", poNew);
                    }
                    finally
                    {
                        parentForm.Freeze(false);
                    }
                    // The parent is moved from OK to update mode so it shows it has unsaved
                    // changes. A parent already in another mode is left as it is.
                    if (parentForm.Mode == BoFormMode.fm_OK_MODE)
                        parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                // In OK mode, "1" discards everything FormDataHolder keeps for this form.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    CylaLia.Core.UI.Tools.FormDataHolder.Clear(itemEvent.FormUID);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// This handler takes only events whose form type is "DORBEFEN_POrdBtchSel".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = itemEvent.FormTypeEx == "DORBEFEN_POrdBtchSel";
            return result;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


                if (itemEvent.ItemUID == "btnCpyLeft")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\left.bmp");

                }

                if (itemEvent.ItemUID == "btnCpyRght")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\right.bmp");
                    // The batch is added only after the press completes, using the active cell
                    // remembered in OnClickBefore and the last pressed items row.
                    PickOrderHelper.SelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                }

                // A plain press on the auto-select button, as opposed to choosing from its list,
                // runs the normal auto-selection for the current items line.
                if (itemEvent.ItemUID == "AutoSelect")
                    PickOrderHelper.AutoSelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Hidden forms are not laid out. The layout is applied once the form is visible.
                if (itemEvent.CurrentForm.Visible)
                {            //resize
                    Form currentForm = itemEvent.CurrentForm;
                    formresizer.Resize(ref currentForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Because && binds tighter than ||, this reads "grdBatches, or grdBtch in column
                // OnPor". The inner test then requires column OnPor and a data row for both grids.
                if (itemEvent.ItemUID == "grdBatches" || itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "OnPor")
                {
                    if (itemEvent.ColUID == "OnPor" && itemEvent.Row >= 0)
                        OpenAllocatedOnPickOrder(itemEvent.ItemUID, itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Opens a report of the batch's allocations on pick orders. It uses the batch in the
        /// clicked row and the item and warehouse of the last pressed items row.
        /// </summary>
        public void OpenAllocatedOnPickOrder(string itemUid, Form form, int row)
        {
            try
            {
                // The bin-level grid grdBtch reads dtBinBat, which also carries the bin's
                // AbsEntry. The plain batch grid reads dtBatches.
                bool isBinBatches = itemUid == "grdBtch";
                DataTable dtBatches = isBinBatches ? form.DataSources.DataTables.Item("dtBinBat") : form.DataSources.DataTables.Item("dtBatches");
                string batchNumber = dtBatches.GetValue("Batch", row);
                // Stays -1 when the row comes from the grid without a bin column.
                int binAbsEntry = -1;
                if (isBinBatches)
                    binAbsEntry = dtBatches.GetValue("BinAbs", row);

                DataTable dtPickedItems = form.DataSources.DataTables.Item("dtPickItms");
                Grid grd = form.Items.Item("grdItms").Specific;
                string itemCode = grd.DataTable.GetValue("ItemCode", _lastItemsSelectedRowids[form.UniqueID]);
                string whsCode = grd.DataTable.GetValue("WhsCode", _lastItemsSelectedRowids[form.UniqueID]);

                PickOrderBatchSelectorOnPorReportForm frm = new PickOrderBatchSelectorOnPorReportForm(ConnectionHolder.Application);
                frm.SetPathToFormXML(@"UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
                Form LoadedForm = frm.LoadForm();

                frm.PopulateResults(LoadedForm, itemCode, whsCode, batchNumber, binAbsEntry);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Handles the link arrows of every grid. When the target form opens, the event is
        /// cancelled so the default link action does not also run.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                if (itemEvent.ItemUID == "grdItms" && itemEvent.ColUID == "ItemCode")
                {
                    // The item link opens the BOM of the clicked items row. The default link
                    // action runs only if OpenBom returns false.
                    if (CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
                        SetBubbleEvent(false);
                }


                if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "Batch")
                {
                    Form form = itemEvent.CurrentForm;
                    DataTable dtBatch = form.DataSources.DataTables.Item("dtBatches");
                    string batchNumber = dtBatch.GetValue("Batch", itemEvent.Row);
                    // The COM data table is released as soon as the batch number has been read.
                    // The same read-then-release pattern repeats in each branch below.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatch);
                    if (PickOrderHelper.OpenAdditionalBatchForm(form, batchNumber, _lastItemsSelectedRowids[itemEvent.FormUID]
                            ))
                    {
                        SetBubbleEvent(false);
                    }
                }
                // The SysNum column shows the standard batch details form, while the Batch column
                // opens the additional batch form.
                if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "SysNum")
                {
                    Form form = itemEvent.CurrentForm;
                    DataTable dtBatch = form.DataSources.DataTables.Item("dtBatches");
                    string batchNumber = dtBatch.GetValue("Batch", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatch);
                    if (PickOrderHelper.OpenSapBatchDetailForm(form, batchNumber, _lastItemsSelectedRowids[itemEvent.FormUID]
                            ))
                    {
                        SetBubbleEvent(false);
                    }
                }
                // Same pair of actions for the bin-level grid, read from dtBinBat instead of
                // dtBatches.
                if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "Batch")
                {
                    Form form = itemEvent.CurrentForm;
                    DataTable dtBatch = form.DataSources.DataTables.Item("dtBinBat");
                    string batchNumber = dtBatch.GetValue("Batch", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatch);
                    if (PickOrderHelper.OpenAdditionalBatchForm(form, batchNumber, _lastItemsSelectedRowids[itemEvent.FormUID]
                            ))
                    {
                        SetBubbleEvent(false);
                    }
                }
                if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "SysNum")
                {
                    Form form = itemEvent.CurrentForm;
                    DataTable dtBatch = form.DataSources.DataTables.Item("dtBinBat");
                    string batchNumber = dtBatch.GetValue("Batch", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatch);
                    if (PickOrderHelper.OpenSapBatchDetailForm(form, batchNumber, _lastItemsSelectedRowids[itemEvent.FormUID]
                            ))
                    {
                        SetBubbleEvent(false);
                    }
                }
                // The BinCode link opens the bin location master data for the code in the clicked
                // row.
                if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "BinCode")
                {
                    DataTable dtBin = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBinBat");
                    string binCode = dtBin.GetValue("BinCode", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBin);
                    if (BinTools.OpenBinMasterData(binCode))
                    {
                        SetBubbleEvent(false);
                    }
                }
                // The selected-batches grid reads dtSelBtn and offers the same batch and bin
                // links.
                if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "Batch")
                {
                    Form form = itemEvent.CurrentForm;
                    DataTable dtBatch = form.DataSources.DataTables.Item("dtSelBtn");
                    string batchNumber = dtBatch.GetValue("Batch", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatch);
                    if (PickOrderHelper.OpenAdditionalBatchForm(form, batchNumber, _lastItemsSelectedRowids[itemEvent.FormUID]
                            ))
                    {
                        SetBubbleEvent(false);
                    }
                }
                if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "BinCode")
                {
                    DataTable dtBin = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSelBtn");
                    string binCode = dtBin.GetValue("BinCode", itemEvent.Row);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBin);
                    if (BinTools.OpenBinMasterData(binCode))
                    {
                        SetBubbleEvent(false);
                    }
                }
                // Tests only the column, so a BinAlloc link in any grid opens the bin allocation
                // form. The event is always cancelled here.
                if (itemEvent.ColUID == "BinAlloc")
                {
                    IPickOrder pOrder = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");

                    PickOrderBinAllocationForm frm = new PickOrderBinAllocationForm(ConnectionHolder.Application);
                    frm.SetPathToFormXML(@"UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                    Form LoadedForm = frm.LoadForm();
                    // Storing the child's UID in udsChild lets OnFormActivateAfter send focus back
                    // to the allocation form.
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx = LoadedForm.UniqueID;
                    // The order line is found from the last pressed items row. The clicked row
                    // selects the batch being allocated.
                    PickOrderBinController.FillBinAllocationForm(LoadedForm, pOrder, BinManageType.Batches, itemEvent.CurrentForm.UniqueID,
                        PickOrderHelper.GetLineNumForSelectedPickLine(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]), itemEvent.Row);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// While a child UID is stored, activating this form selects the child instead and cancels
        /// the activation, so the allocation form stays in front.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var uid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx;
                if (!string.IsNullOrEmpty(uid))
                {
                    ConnectionHolder.Application.Forms.Item(uid).Select();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the shared caption to empty before any button has been initialized, so it is never
        /// null.
        /// </summary>
        static PickOrderBatchSelectorEventHandler()
        {
            AutoSelectCaption = string.Empty;
        }
    }
}
