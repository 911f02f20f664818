/*
 * Handles the UI events of the pick order batch selector form. Pressing a row of the item grid
 * loads that line's batches and records the row for the form, and most other handlers act on the
 * recorded row: the copy arrows, the auto-select combo, the batch and bin link columns, the
 * "OnPor" double-click report and the bin allocation form. Pressing item "1" in update mode writes
 * the picked batch quantities back and reloads the parent pick order form. It then replaces the
 * stored "pOrderUdo" document with a copy read back from that parent. A child form opened here is
 * recorded in "udsChild" so that activating the selector brings the child to the front.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Tools.BinAllocations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches;
using CylaLia.ProcessForce.UI.Forms.UDT.BatchAttribute;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    /// <summary>
    /// Bound to form type DORBEFEN_POrdBtchSel; HandleEvent below applies the same filter, so both
    /// have to change together if the form type is renamed.
    /// </summary>
    [EnableEvent("DORBEFEN_POrdBtchSel")]
    class PickOrderBatchSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// AutoSelectCaption starts empty, so calling ReloadAutoSelectButton without initialize
        /// before any call with initialize set to true makes the button caption an empty string.
        /// </summary>
        static PickOrderBatchSelectorEventHandler()
        {
            AutoSelectCaption = string.Empty;
        }
        public PickOrderBatchSelectorEventHandler()
        {
            // Maps each form's UniqueID to the item-line row last pressed in grdItms. Only that
            // press writes an entry, so every handler that reads it does nothing on a form where
            // no item line has been pressed yet.
            this._lastItemsSelectedRowids = new Dictionary<string, int>();
            // Each handler instance builds its resize layout once, and OnFormResizeAfter reuses it
            // for every form it handles.
            this.InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            // The layout XML is found relative to the process working directory, so the resize
            // data depends on where the application was started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorForm.xml");
        }
        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Records the active batch-grid cell for the last pressed item row when the right
            // arrow is clicked. It is skipped if no item row has been pressed on this form.
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                    PickOrderHelper.RememberActiveCellForBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // ItemChanged filters out selections that leave the combo value unchanged.
            if (itemEvent.ItemUID == "AutoSelect" && itemEvent.ItemChanged)
            {
                var Form = itemEvent.CurrentForm;
                try
                {
                    // The form is frozen during the bulk selection and unfrozen in finally, so an
                    // exception in the helper cannot leave the form frozen.
                    Form.Freeze(true);
                    SAPbouiCOM.ButtonCombo AutoSelect = (SAPbouiCOM.ButtonCombo)Form.Items.Item("AutoSelect").Specific;
                    // Only the "All" entry triggers selection, and only once an item line has been
                    // recorded for this form.
                    if (AutoSelect.Selected.Value.Trim() == "All" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                    {
                        PickOrderHelper.AutoSelectAllgatches(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                    }
                    // The combo is reset after every changed selection, whether or not "All"
                    // acted, so it shows its saved caption again instead of the chosen value.
                    ReloadAutoSelectButton(AutoSelect);
                }
                finally
                {
                    Form.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Static, so one caption is shared by every form and handler instance; the most recent
        /// call with initialize set to true decides it.
        /// </summary>
        static internal string AutoSelectCaption;
        /// <summary>
        /// With initialize set to true it saves the button's current caption; otherwise it restores
        /// the saved one. In both cases it then rebuilds the list so it holds exactly one entry,
        /// "All", with a translated description.
        /// </summary>
        internal static void ReloadAutoSelectButton(SAPbouiCOM.ButtonCombo btn, bool initialize = false)
        {
            if (initialize)
            {
                AutoSelectCaption = btn.Caption;
            }
            else
            {
                btn.Caption = AutoSelectCaption;
            }
            // The loop removes by index 0 and re-reads Count each pass, so a list of three values
            // takes three removals and ends empty before "All" is added.
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            btn.ValidValues.Add("All", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSelectorAutoSelectAll"));
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_POrdBtchSel");
        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The left arrow shows its pressed image and removes the selected batch in the before
            // phase. OnItemPressedAfter restores left.bmp.
            if (itemEvent.ItemUID == "btnCpyLeft")
            {
                ((SAPbouiCOM.PictureBox)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\left2.bmp");
                if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                    PickOrderHelper.RemoveSelectedBatchFromPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            // For the right arrow this phase only swaps the image; the batch is selected in
            // OnItemPressedAfter.
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                ((SAPbouiCOM.PictureBox)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\right2.bmp");
            }
            // Negative rows are skipped, so pressing outside a data row selects nothing.
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.Row > -1)
            {
                ((SAPbouiCOM.Grid)itemEvent.CurrentForm.Items.Item("grdBatches").Specific).Rows.SelectedRows.Add(itemEvent.Row);
            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.Row > -1)
            {
                ((SAPbouiCOM.Grid)itemEvent.CurrentForm.Items.Item("grdBtch").Specific).Rows.SelectedRows.Add(itemEvent.Row);
            }
            // The row is recorded only after LoadBatchesForSelectedLine returns, so if that call
            // throws, the previously recorded row stays in force.
            if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
            {
                ((SAPbouiCOM.Grid)itemEvent.CurrentForm.Items.Item("grdItms").Specific).Rows.SelectedRows.Add(itemEvent.Row);
                PickOrderHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, itemEvent.Row, true);
                _lastItemsSelectedRowids[itemEvent.FormUID] = itemEvent.Row;
            }
            // Item "1" is the form's confirm button; what it does depends on the selector's mode.
            if (itemEvent.ItemUID == "1")
            {
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    // BatchesOnly limits the write-back to the batch quantities picked in this
                    // selector.
                    PickOrderHelper.UpdatePickedQtyOnPickOrder(itemEvent.CurrentForm, UpdatePickItemsType.BatchesOnly);
                    // "udsFather" holds the UniqueID of the pick order form that opened this
                    // selector.
                    string formUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").ValueEx;
                    var formFather = ConnectionHolder.Application.Forms.Item(formUID);
                    IPickOrder Doc = FormDataHolder.GetResource(itemEvent.FormUID, "pOrderUdo");
                    try
                    {
                        formFather.Freeze(true);
                        // Bin allocations are filled into the stored document before it is loaded
                        // into the parent, so the parent receives both the quantities and the
                        // allocations.
                        PickOrderHelper.FillBinLocationAllocations(Doc);
                        Doc.LoadToForm(formFather);
                        // A new document is read back from the parent form and replaces the stored
                        // one, so later edits here start from what the parent now shows.
                        IPickOrder tmpDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);
                        tmpDoc.LoadFromForm(formFather);
                        FormDataHolder.SetResource(itemEvent.FormUID, "pOrderUdo", tmpDoc);
                    }
                    finally
                    {
                        formFather.Freeze(false);
                    }


                    // Only OK mode is switched to update mode, which marks the parent as changed;
                    // other modes of the parent are left as they are.
                    if (formFather.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        formFather.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                // In OK mode, pressing "1" drops every resource stored for this form UID,
                // including "pOrderUdo".
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    FormDataHolder.Clear(itemEvent.FormUID);
                }
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnCpyLeft")
            {
                ((SAPbouiCOM.PictureBox)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\left.bmp");
            }
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                ((SAPbouiCOM.PictureBox)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\right.bmp");
                // The batch is selected after the press completes, for the recorded item row only.
                if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                    PickOrderHelper.SelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            // This handles the button part of the combo, which runs AutoSelectBatchForPick.
            // Choosing "All" from the list is handled in OnComboSelectAfter.
            if (itemEvent.ItemUID == "AutoSelect" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
            {
                PickOrderHelper.AutoSelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Hidden forms are not resized.
            if (itemEvent.CurrentForm.Visible)
            {
                SAPbouiCOM.Form formact = itemEvent.CurrentForm;
                // A local copy is needed because Resize takes the form by ref and a property
                // cannot be passed by ref.
                this.formresizer.Resize(ref formact);
            }

        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // && binds tighter than ||, so this admits any column of "grdBatches" or only "OnPor"
            // of "grdBtch". The inner check then narrows both grids to "OnPor".
            if (itemEvent.ItemUID == "grdBatches" || itemEvent.ItemUID == "grdBtch" && (itemEvent.ColUID == "OnPor"))
            {
                if ((itemEvent.ColUID == "OnPor") && itemEvent.Row >= 0 && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                {
                    OpenAllocatedOnPickOrder(itemEvent.ItemUID, itemEvent.CurrentForm, itemEvent.Row);
                }
            }
        }

        /// <summary>
        /// Reads the batch from "dtBinBat" for the bin grid or from "dtBatches" otherwise, and
        /// keeps binAbs at -1 unless the bin grid was used. It takes the item code and warehouse
        /// from the recorded item row and opens the report filtered by these values. Callers must
        /// ensure a row is recorded for the form, because the dictionary lookup throws otherwise.
        /// </summary>
        public void OpenAllocatedOnPickOrder(string itemUid, SAPbouiCOM.Form form, int row)
        {
            bool isBinGrid = itemUid == "grdBtch";
            SAPbouiCOM.DataTable tableBat = isBinGrid ? form.DataSources.DataTables.Item("dtBinBat") : form.DataSources.DataTables.Item("dtBatches");
            string batchCode = tableBat.GetValue("Batch", row);
            int binAbs = -1;
            if (isBinGrid)
            {
                binAbs = tableBat.GetValue("BinAbs", row);
            }
            SAPbouiCOM.DataTable tableItms = form.DataSources.DataTables.Item("dtPickItms");
            SAPbouiCOM.Grid grdItm = (SAPbouiCOM.Grid)form.Items.Item("grdItms").Specific;
            // Both values come from the recorded item row of "grdItms", not from the clicked batch
            // row.
            string itemCode = grdItm.DataTable.GetValue("ItemCode", _lastItemsSelectedRowids[form.UniqueID]);
            string warehouse = grdItm.DataTable.GetValue("WhsCode", _lastItemsSelectedRowids[form.UniqueID]);
            var reportForm = new PickOrderBatchSelectorOnPorReportForm(ConnectionHolder.Application);
            reportForm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
            SAPbouiCOM.Form f = reportForm.LoadForm();
            reportForm.PopulateResults(f, itemCode, warehouse, batchCode, binAbs);
        }
        /// <summary>
        /// In each branch, SetBubbleEvent(false) runs only when the helper reports it opened a
        /// form, which suppresses the standard link action; otherwise the default link behaviour
        /// proceeds.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grdItms" && itemEvent.ColUID == "ItemCode")
            {
                // The ItemCode link does not depend on a recorded item row; the clicked row is
                // passed directly.
                if (PickOrderHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
                    SetBubbleEvent(false);
            }

            if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "Batch")
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                SAPbouiCOM.DataTable tableBat = Form.DataSources.DataTables.Item("dtBatches");

                string sBatch = tableBat.GetValue("Batch", itemEvent.Row);
                // The batch value is read before the DataTable COM reference is released, and the
                // reference is not used after the release.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tableBat);
                if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID) && PickOrderHelper.OpenAdditionalBatchForm(Form, sBatch, _lastItemsSelectedRowids[itemEvent.FormUID]))
                    SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "SysNum")
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                SAPbouiCOM.DataTable tableBat = Form.DataSources.DataTables.Item("dtBatches");

                string sBatch = tableBat.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tableBat);
                if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID) && PickOrderHelper.OpenSapBatchDetailForm(Form, sBatch, _lastItemsSelectedRowids[itemEvent.FormUID]))
                    SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "Batch")
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                SAPbouiCOM.DataTable tableSelBtn = Form.DataSources.DataTables.Item("dtBinBat");

                string sBatch = tableSelBtn.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tableSelBtn);
                if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID) && PickOrderHelper.OpenAdditionalBatchForm(Form, sBatch, _lastItemsSelectedRowids[itemEvent.FormUID]))
                    SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "SysNum")
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                SAPbouiCOM.DataTable tableBatSel = Form.DataSources.DataTables.Item("dtBinBat");

                string sBatch = tableBatSel.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tableBatSel);
                if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID) && PickOrderHelper.OpenSapBatchDetailForm(Form, sBatch, _lastItemsSelectedRowids[itemEvent.FormUID]))
                    SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "BinCode")
            {
                SAPbouiCOM.DataTable tableBatSel = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBinBat");

                string binCode = tableBatSel.GetValue("BinCode", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tableBatSel);
                // Bin links need only the bin code, so they work even before any item line is
                // pressed.
                if (BinTools.OpenBinMasterData(binCode))
                    SetBubbleEvent(false);
            }

            #region Selected batch options

            if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "Batch")
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                SAPbouiCOM.DataTable tableSelBtn = Form.DataSources.DataTables.Item("dtSelBtn");

                string sBatch = tableSelBtn.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tableSelBtn);
                if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID) && PickOrderHelper.OpenAdditionalBatchForm(Form, sBatch, _lastItemsSelectedRowids[itemEvent.FormUID]))
                    SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "BinCode")
            {
                SAPbouiCOM.DataTable tableSelBtn = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSelBtn");

                string binCode = tableSelBtn.GetValue("BinCode", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tableSelBtn);
                if (BinTools.OpenBinMasterData(binCode))
                    SetBubbleEvent(false);
            }

            #endregion

            // The "BinAlloc" column is matched in any grid. The allocation form receives the
            // stored document, the batch manage type, this form's UID, the line number of the
            // recorded item row and the clicked row.
            if (itemEvent.ColUID == ("BinAlloc") && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
            {
                IPickOrder Doc = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");
                PickOrderBinAllocationForm binAlocFrm = new PickOrderBinAllocationForm(ConnectionHolder.Application);

                binAlocFrm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                SAPbouiCOM.Form f = binAlocFrm.LoadForm();
                // The child form's UID is stored so that OnFormActivateAfter can bring it forward.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx = f.UniqueID;

                PickOrderBinController.FillBinAllocationForm(f, Doc, BinManageType.Batches, itemEvent.CurrentForm.UniqueID, PickOrderHelper.GetLineNumForSelectedPickLine(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]), itemEvent.Row);
                // The event is always suppressed here once the allocation form is opened.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A non-empty "udsChild" means a child form was opened from this selector.
            string childform = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx;
            if (!String.IsNullOrEmpty(childform))
            {

                // Activating the selector selects the recorded child instead and cancels the
                // activation, which keeps the child in front.
                ConnectionHolder.Application.Forms.Item(childform).Select();
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Last clicked row of the item grid, stored per form UID. Handlers that read it do nothing
        /// until a row of "grdItms" has been clicked in that form.
        /// </summary>
        private Dictionary<string, int> _lastItemsSelectedRowids;
    }
}
