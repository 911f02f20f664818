/*
 * Handles SAP Business One UI events for the form type "DORBEFEN_POrdBtchSel", where batches are
 * chosen for a pick order line. Pressing a row in the items grid loads that line's batches and
 * records the row per form UID in _lastItemsSelectedRowids, and the copy buttons, auto-select,
 * link presses and double clicks all act on that recorded row. Pressing "1" in update mode writes
 * the picked batches back, reloads the father form from the cached "pOrderUdo" document and caches
 * a fresh copy read back from that form. A bin allocation child form opened from a link is stored
 * in "udsChild", so activating this form moves focus to the child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Tools.BinAllocations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_POrdBtchSel")]
    partial class PickOrderBatchSelectorEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public PickOrderBatchSelectorEventHandler()
        {
            // Keyed by form UID so several open selector forms each keep their own item row.
            // Handlers that index it assume an item row was already pressed on that form, because
            // the indexer throws for a form UID it does not hold.
            _lastItemsSelectedRowids = new Dictionary<string, int>();
            // The resize layout comes from an XML file, so it has to be ready before any resize
            // event reaches OnFormResizeAfter.
            InitializeFormResizeInfo();
        }
        [Log]
        public void InitializeFormResizeInfo()
        {
            // The path is built from Environment.CurrentDirectory, so the file is found only if
            // the process runs with the add-on folder as its working directory.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(string.Concat(Environment.CurrentDirectory, "/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorForm.xml"));
        }

        [FormEventHandler(BoEventTypes.et_CLICK, 0, FormTypeEx = FormTypeEx, Mode = CylaLia.Core.UI.Events.EventHandler.MODE_BEFORE_ACTION | CylaLia.Core.UI.Events.EventHandler.MODE_IN_ALL)]
        [Log]
        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Before the click on the right-copy button takes effect, the active cell of the
            // recorded item row is remembered.
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                PickOrderHelper.RememberActiveCellForBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
        }


        [FormEventHandler(BoEventTypes.et_COMBO_SELECT, 0, FormTypeEx = FormTypeEx, Mode = CylaLia.Core.UI.Events.EventHandler.MODE_AFTER_ACTION | CylaLia.Core.UI.Events.EventHandler.MODE_IN_ALL)]
        [Log]
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Runs only when the combo value actually changed.
            if (itemEvent.ItemUID == "AutoSelect" && itemEvent.ItemChanged)
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing during the batch changes. The finally
                    // block unfreezes it even if the helper throws.
                    form.Freeze(true);
                    var btn = ((ButtonCombo)(form.Items.Item(itemEvent.ItemUID).Specific));
                    // Only the "All" value starts auto-selection. The value is compared after
                    // trimming.
                    if (btn.Selected.Value.Trim() == "All")
                    {
                        PickOrderHelper.AutoSelectAllgatches(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                    }
                    // Restores the stored caption and rebuilds the list, so the combo shows its
                    // caption again instead of the value just picked.
                    ReloadAutoSelectButton(btn);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
        }

        /// <summary>
        /// AutoSelectCaption is static, so every selector form shares it. It stays empty until
        /// ReloadAutoSelectButton runs with initialize set to true. A reload without that first
        /// call sets the caption to an empty string.
        /// </summary>
        static PickOrderBatchSelectorEventHandler()
        {
            AutoSelectCaption = string.Empty;
        }

        /// <summary>
        /// With initialize true, the button's current caption is stored for later restores.
        /// Otherwise the stored caption is written back. In both cases the list is emptied and
        /// refilled with the single "All" entry and its translated description.
        /// </summary>
        [Log]
        internal static void ReloadAutoSelectButton(ButtonCombo btn, bool initialize = false)
        {
            if (initialize)
            {
                AutoSelectCaption = btn.Caption;
            }
            else
            {
                btn.Caption = AutoSelectCaption;
            }

            // Removing index 0 over and over works because each removal moves the remaining values
            // down. The loop ends when the count reaches zero.
            while (btn.ValidValues.Count > 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.ValidValues.Add("All", Translation.GetTranslatedMessage("DORBEFEN_PORSelectorAutoSelectAll"));
        }

        [FormEventHandler(BoEventTypes.et_ITEM_PRESSED, 0, FormTypeEx = FormTypeEx, Mode = CylaLia.Core.UI.Events.EventHandler.MODE_BEFORE_ACTION | CylaLia.Core.UI.Events.EventHandler.MODE_IN_ALL)]
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Before the press completes, the left-copy button shows its pressed image and the
            // selected batch is taken off the pick. OnItemPressedAfter later restores the normal
            // image.
            if (itemEvent.ItemUID == "btnCpyLeft")
            {
                ((PictureBox)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\left2.bmp");
                PickOrderHelper.RemoveSelectedBatchFromPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                ((PictureBox)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\right2.bmp");
            }

            // Negative row numbers are skipped, so only data rows are added to the grid's
            // selection.
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.Row > -1)
            {
                ((Grid)itemEvent.CurrentForm.Items.Item("grdBatches").Specific).Rows.SelectedRows.Add(itemEvent.Row);
            }

            if (itemEvent.ItemUID == "grdBtch" && itemEvent.Row > -1)
            {
                ((Grid)itemEvent.CurrentForm.Items.Item("grdBtch").Specific).Rows.SelectedRows.Add(itemEvent.Row);
            }
            // Pressing an item row loads that line's batches and records the row. Every later
            // handler that reads _lastItemsSelectedRowids depends on this step.
            if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
            {
                ((Grid)itemEvent.CurrentForm.Items.Item("grdItms").Specific).Rows.SelectedRows.Add(itemEvent.Row);
                PickOrderHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, itemEvent.Row, true);
                _lastItemsSelectedRowids[itemEvent.FormUID] = itemEvent.Row;
            }
            // In update mode, pressing "1" writes the batch picks to the pick order and pushes the
            // result to the father form before the selector's own action runs.
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                PickOrderHelper.UpdatePickedQtyOnPickOrder(itemEvent.CurrentForm, UpdatePickItemsType.BatchesOnly);
                // The father form's UID is kept in the "udsFather" user data source.
                var fatherFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").ValueEx;
                var fatherForm = ConnectionHolder.Application.Forms.Item(fatherFormUID);
                var order = ((API.Documents.PickOrder.IPickOrder)FormDataHolder.GetResource(itemEvent.FormUID, "pOrderUdo"));

                try
                {
                    fatherForm.Freeze(true);
                    // Bin locations are filled into the cached order before it is loaded into the
                    // father form. The order is then read back from the father form into a new
                    // document and cached under "pOrderUdo", so later edits start from what the
                    // father form now shows.
                    PickOrderHelper.FillBinLocationAllocations(order);
                    (order as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(fatherForm);
                    var dynamicDocument = ((API.Documents.PickOrder.IPickOrder)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder));
                    (dynamicDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(fatherForm);
                    FormDataHolder.SetResource(itemEvent.FormUID, "pOrderUdo", dynamicDocument);
                }
                finally
                {
                    // Unfreezing in finally keeps the father form usable even if loading fails.
                    fatherForm.Freeze(false);
                }

                // Only a father form in OK mode is switched to update mode. Any other mode is left
                // alone.
                if (fatherForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    fatherForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            // Pressing "1" in OK mode drops every resource cached for this form, including
            // "pOrderUdo".
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
            {
                FormDataHolder.Clear(itemEvent.FormUID);
            }
        }

        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Accepts only events whose form type matches the one named in EnableEvent.
            return itemEvent.FormTypeEx == "DORBEFEN_POrdBtchSel";
        }

        [FormEventHandler(BoEventTypes.et_ITEM_PRESSED, 0, FormTypeEx = FormTypeEx, Mode = CylaLia.Core.UI.Events.EventHandler.MODE_AFTER_ACTION | CylaLia.Core.UI.Events.EventHandler.MODE_IN_ALL)]
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // After the press, the copy buttons get their normal images back. The right-copy press
            // then moves the chosen batch onto the pick for the recorded item row.
            if (itemEvent.ItemUID == "btnCpyLeft")
            {
                ((PictureBox)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\left.bmp");
            }
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                ((PictureBox)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\right.bmp");
                PickOrderHelper.SelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }

            // Pressing the button part of the AutoSelect combo runs auto-selection for the
            // recorded item row.
            if (itemEvent.ItemUID == "AutoSelect")
            {
                PickOrderHelper.AutoSelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
        }

        [FormEventHandler(BoEventTypes.et_FORM_RESIZE, 0, FormTypeEx = FormTypeEx, Mode = CylaLia.Core.UI.Events.EventHandler.MODE_AFTER_ACTION | CylaLia.Core.UI.Events.EventHandler.MODE_IN_ALL)]
        [Log]
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Hidden forms are not resized. formresizer applies the layout read from the XML file.
            if (itemEvent.CurrentForm.Visible)
            {
                Form form = itemEvent.CurrentForm;
                formresizer.Resize(ref form);
            }
        }

        [FormEventHandler(BoEventTypes.et_DOUBLE_CLICK, 0, FormTypeEx = FormTypeEx, Mode = CylaLia.Core.UI.Events.EventHandler.MODE_AFTER_ACTION | CylaLia.Core.UI.Events.EventHandler.MODE_IN_ALL)]
        [Log]
        public override void OnDoubleClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            // The inner check limits the action to the "OnPor" column and data rows only, so just
            // that column opens the report.
            if (itemEvent.ItemUID == "grdBatches" || itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "OnPor")
            {
                if (itemEvent.ColUID == "OnPor" && itemEvent.Row >= 0)
                {
                    OpenAllocatedOnPickOrder(itemEvent.ItemUID, itemEvent.CurrentForm, itemEvent.Row);
                }
            }
        }

        /// <summary>
        /// Reads the batch from the clicked grid's data table. For the bin grid "grdBtch" it also
        /// reads the bin absolute entry, while for "grdBatches" binAbs stays -1. Item code and
        /// warehouse come from the items grid at the recorded row. It then opens the report form
        /// and fills it with these values.
        /// </summary>
        [Log]
        public void OpenAllocatedOnPickOrder(string itemUid, Form form, int row)
        {
            var isBinGrid = itemUid == "grdBtch";
            var dtBatches = isBinGrid ? form.DataSources.DataTables.Item("dtBinBat") : form.DataSources.DataTables.Item("dtBatches");
            string batch = dtBatches.GetValue("Batch", row);
            int binAbs = -1;
            if (isBinGrid)
                binAbs = dtBatches.GetValue("BinAbs", row);
            var dtHeader = form.DataSources.DataTables.Item("dtPickItms");
            var grd = (Grid)form.Items.Item("grdItms").Specific;
            string itemCode = grd.DataTable.GetValue("ItemCode", _lastItemsSelectedRowids[form.UniqueID]);
            string whsCode = grd.DataTable.GetValue("WhsCode", _lastItemsSelectedRowids[form.UniqueID]);

            var frm = new Forms.Custom.PickOrderSelector.Batches.PickOrderBatchSelectorOnPorReportForm(ConnectionHolder.Application);
            frm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
            var rform = frm.LoadForm();
            frm.PopulateResults(rform, itemCode, whsCode, batch, binAbs);
        }

        /// <summary>
        /// Each linked column opens a related form. When the opener returns true,
        /// SetBubbleEvent(false) cancels the default link handling.
        /// </summary>
        [FormEventHandler(BoEventTypes.et_MATRIX_LINK_PRESSED, 0, FormTypeEx = FormTypeEx, Mode = CylaLia.Core.UI.Events.EventHandler.MODE_BEFORE_ACTION | CylaLia.Core.UI.Events.EventHandler.MODE_IN_ALL)]
        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grdItms" && itemEvent.ColUID == "ItemCode")
            {
                if (PickOrderHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
                {
                    SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "Batch")
            {
                var frm = itemEvent.CurrentForm;
                var dtBatches = frm.DataSources.DataTables.Item("dtBatches");
                string batch = dtBatches.GetValue("Batch", itemEvent.Row);
                // The data table's COM reference is released as soon as the value has been read.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (PickOrderHelper.OpenAdditionalBatchForm(frm, batch, _lastItemsSelectedRowids[itemEvent.FormUID]))
                {
                    SetBubbleEvent(false);
                }

            }
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "SysNum")
            {
                var frm = itemEvent.CurrentForm;
                var dtBatches = frm.DataSources.DataTables.Item("dtBatches");
                string sysNum = dtBatches.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (PickOrderHelper.OpenSapBatchDetailForm(frm, sysNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                {
                    SetBubbleEvent(false);
                }
            }

            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "Batch")
            {
                var frm = itemEvent.CurrentForm;
                var dtBatches = frm.DataSources.DataTables.Item("dtBinBat");
                string batch = dtBatches.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (PickOrderHelper.OpenAdditionalBatchForm(frm, batch, _lastItemsSelectedRowids[itemEvent.FormUID]))
                {
                    SetBubbleEvent(false);
                }

            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "SysNum")
            {
                var frm = itemEvent.CurrentForm;
                var dtBatches = frm.DataSources.DataTables.Item("dtBinBat");
                string sysNum = dtBatches.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (PickOrderHelper.OpenSapBatchDetailForm(frm, sysNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                {
                    SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "BinCode")
            {
                var dtBatches = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBinBat");
                string binCode = dtBatches.GetValue("BinCode", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                // The bin code read from the row is passed on to open the bin master data.
                if (BinTools.OpenBinMasterData(binCode))
                {
                    SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "Batch")
            {
                var frm = itemEvent.CurrentForm;
                var dtBatches = frm.DataSources.DataTables.Item("dtSelBtn");
                string batch = dtBatches.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (PickOrderHelper.OpenAdditionalBatchForm(frm, batch, _lastItemsSelectedRowids[itemEvent.FormUID]))
                {
                    SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "BinCode")
            {
                var dtBatches = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSelBtn");
                string binCode = dtBatches.GetValue("BinCode", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (BinTools.OpenBinMasterData(binCode))
                {
                    SetBubbleEvent(false);
                }
            }

            // Matches the "BinAlloc" column in any grid on this form. It opens the bin allocation
            // form for the cached order, using the pick line number of the recorded item row and
            // the clicked row. The default link action is always cancelled.
            if (itemEvent.ColUID == "BinAlloc")
            {
                var order = (API.Documents.PickOrder.IPickOrder)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");

                var frm = new PickOrderBinAllocationForm(ConnectionHolder.Application);
                frm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                var _form = frm.LoadForm();

                // The child's UID is stored so OnFormActivateAfter can send focus back to it.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx = _form.UniqueID;
                PickOrderBinController.FillBinAllocationForm(_form, order, BinManageType.Batches, itemEvent.CurrentForm.UniqueID,
                    PickOrderHelper.GetLineNumForSelectedPickLine(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]), itemEvent.Row);
                SetBubbleEvent(false);
            }
        }

        [FormEventHandler(BoEventTypes.et_FORM_ACTIVATE, 0, FormTypeEx = FormTypeEx, Mode = CylaLia.Core.UI.Events.EventHandler.MODE_AFTER_ACTION | CylaLia.Core.UI.Events.EventHandler.MODE_IN_ALL)]
        [Log]
        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // While "udsChild" holds a UID, activating this form selects the child form instead
            // and cancels the activation. Nothing in this handler clears the value.
            var childFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx;

            if (!string.IsNullOrEmpty(childFormUID))
            {
                ConnectionHolder.Application.Forms.Item(childFormUID).Select();
                SetBubbleEvent(false);
            }
        }
    }
}
