/*
 * Drives the serial-number selection form of a pick order (form type "DORBEFEN_POrdSrlSel"): it
 * moves serials between the available grid and the selected grid, auto-selects serials, assigns
 * bins and opens lookup forms from grid links. Per-form state lives in _lastItemsSelectedRowids,
 * which maps a form UID to the last pressed row of the items grid "grdItms". Pressing a row there
 * loads its serials and records the row, and later handlers (copy buttons, auto-select, link
 * presses) read that row back. Pressing "1" in update mode writes the picked serials into the pick
 * order resource held by FormDataHolder and reloads that order into the parent form. A bin
 * choose-from-list opens DataSelectorForm, whose result comes back through OnDataSelectionAfter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.UI.Current;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Serials
{
    [EnableEvent("DORBEFEN_POrdSrlSel")]
    class PickOrderSerialSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Keyed by form UID so several open selector forms each keep their own items-grid row; the
        /// entry is written only when a "grdItms" row is pressed.
        /// </summary>
        private Dictionary<string, int> _lastItemsSelectedRowids;
        private FormResizeInfo formresizer;
        /// <summary>
        /// Static, so one captured caption is shared by every selector form and every handler
        /// instance; it is set when ReloadAutoSelectButton is called with initialize true.
        /// </summary>
        private static string AutoSelectCaption = string.Empty;

        public PickOrderSerialSelectorEventHandler()
        {
            _lastItemsSelectedRowids = new Dictionary<string,int>();
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from Environment.CurrentDirectory, so resizing depends on
            // the process working directory at construction time.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "/UI/Forms/Custom/PickOrderSelector/Serials/DORBEFEN_PickOrderSerialSelector.xml");
        }

        /// <summary>
        /// Runs before the client processes the press; SetBubbleEvent(false) cancels the client's
        /// default handling of that press.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Swaps in the pressed image, and OnItemPressedAfter puts the normal image back.
            if (itemEvent.ItemUID == "btnCpyLeft")
            {
                (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory,
                                                                                  "UI\\Images\\left2.bmp");
                // Requires that a "grdItms" row was pressed on this form first; the dictionary
                // indexer throws KeyNotFoundException if no row was recorded for this form UID.
                PickOrderHelper.RemoveSelectedSerialFromPick(itemEvent.CurrentForm,_lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            // Presses on any "grdSerials" column except the row header are cancelled and end the
            // handler, so the row-selection branch below only ever runs for row-header presses.
            if (itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID != "RowsHeader")
            {
                SetBubbleEvent(false);
                return;
            }
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory,
                                                                                  "UI\\Images\\right2.bmp");
                PickOrderHelper.SelectSerialForPick(itemEvent.CurrentForm,_lastItemsSelectedRowids[itemEvent.FormUID],true);
            }
            // Adds the row to the selection instead of replacing it, which lets several serial
            // rows be marked before copying them right.
            if (itemEvent.ItemUID == "grdSerials" && itemEvent.Row > -1)
            {
                itemEvent.CurrentForm.Items.Item("grdSerials").Specific.Rows.SelectedRows.Add(itemEvent.Row);
            }
            // Row 0 and above only; a header press reports a negative row and is ignored here.
            if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
            {
                itemEvent.CurrentForm.Items.Item("grdItms").Specific.Rows.SelectedRows.Add(itemEvent.Row);
                // Serials are loaded before the row is recorded, and the recorded row is what the
                // copy buttons and link handlers later use as the current item line.
                PickOrderHelper.LoadSerialsForSelectedLine(itemEvent.CurrentForm, itemEvent.Row, true);
                _lastItemsSelectedRowids[itemEvent.FormUID] = itemEvent.Row;
            }
            // Saving from update mode first writes the selected serials back into the pick order,
            // then pushes the whole order into the parent form.
            if(itemEvent.ItemUID =="1" && itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                PickOrderHelper.UpdatePickedQtyOnPickOrder(itemEvent.CurrentForm,Helpers.UpdatePickItemsType.SerialsOnly);
                
                // The parent form's UID comes from the "udsFather" user data source, and the pick
                // order object is the "pOrderUdo" resource stored for this selector form.
                var fatherUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").ValueEx;

                var father = ConnectionHolder.Application.Forms.Item(fatherUid);
                API.Documents.PickOrder.IPickOrder pickOrder = (API.Documents.PickOrder.IPickOrder)FormDataHolder.GetResource(itemEvent.FormUID, "pOrderUdo");

                try
                {
                    // Freezing stops the parent from repainting while the order is reloaded, and
                    // the finally block unfreezes it even when loading throws.
                    father.Freeze(true);
                    PickOrderHelper.FillBinLocationAllocations(pickOrder);
                    ((API.Core.UIUDOBean)pickOrder).LoadToForm(father);
                }
                finally
                {
                    father.Freeze(false);
                }
                // Puts the parent into update mode so the reloaded data is treated as a pending
                // change; a parent in add mode is left as it is.
                if (father.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    father.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
            // In OK mode the press closes out the selector, so the resources stored for this form
            // UID are released.
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                FormDataHolder.Clear(itemEvent.FormUID);
                
            }
        }
        /// <summary>
        /// With initialize true it stores the button's current caption; otherwise it writes the
        /// stored caption back, resetting the button text after a selection.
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
            // Removes by index 0 until Count is 0, so a list of 3 values takes three removals,
            // each shifting the rest down.
            while(btn.ValidValues.Count > 0)
            {
                btn.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            // Leaves exactly one entry, "All", whose description is the translated message.
            btn.ValidValues.Add("All", Translation.GetTranslatedMessage("DORBEFEN_PORSelectorAutoSelectAll"));
        }

        /// <summary>
        /// Filters dispatch: only events from forms of this type reach the handlers in this class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_POrdSrlSel";
        }

        /// <summary>
        /// Runs after the press is processed, restoring the normal arrow images swapped in by
        /// OnItemPressedBefore.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnCpyLeft")
            {
                (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory,
                                                                                  "UI\\Images\\left.bmp");
            }
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory,
                                                                                  "UI\\Images\\right.bmp");
            }

            int currentRow;
            // TryGetValue makes an "AutoSelect" press a no-op when no items row has been pressed
            // yet on this form.
            if(itemEvent.ItemUID == "AutoSelect" && _lastItemsSelectedRowids.TryGetValue(itemEvent.FormUID, out currentRow))
            {
                PickOrderHelper.AutoSelectSerialsForPick(itemEvent.CurrentForm, currentRow, true);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged guards against re-selecting the same value.
            if (itemEvent.ItemUID == "AutoSelect" && itemEvent.ItemChanged)
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    SAPbouiCOM.ButtonCombo btn = form.Items.Item("AutoSelect").Specific;
                    // Choosing "All" auto-selects serials for every items row; with 3 rows it
                    // calls AutoSelectSerialsForPick for rows 0, 1 and 2, each with false as the
                    // last argument.
                    if(btn.Selected.Value.Trim() == "All")
                    {
                        // The last pressed row is read before the loop and is required to exist
                        // for this form.
                        var row = _lastItemsSelectedRowids[itemEvent.FormUID];
                        SAPbouiCOM.Grid grd = itemEvent.CurrentForm.Items.Item("grdItms").Specific;
                        for (int i = 0; i < grd.Rows.Count; i++)
                            PickOrderHelper.AutoSelectSerialsForPick(itemEvent.CurrentForm, i,false);
                        // After the loop the serial grids are reloaded for the remembered row so
                        // the display matches the row the user had open.
                        PickOrderHelper.LoadSerialsForSelectedLine(itemEvent.CurrentForm, row,false);

                    }
                    // Called for every change, not only for "All", so the button caption and value
                    // list are reset each time.
                    ReloadAutoSelectButton(btn);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizing is skipped while the form is hidden.
            if (itemEvent.CurrentForm.Visible)
            {
                var form = itemEvent.CurrentForm;
                formresizer.Resize(ref form);
            }
        }
        /// <summary>
        /// Replaces the standard bin choose-from-list with the generic DataSelectorForm, filtered
        /// by the warehouse of the selected items row.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_Bin")
            {
                var dtPickItms = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms");
                var grid = itemEvent.CurrentForm.Items.Item("grdItms").Specific as SAPbouiCOM.Grid;
                string whsCode="";
                // Uses the first selected row in row order; with no selection whsCode stays empty
                // and the bin query is formatted with an empty warehouse.
                if (grid.Rows.SelectedRows != null && grid.Rows.SelectedRows.Count > 0)
                {
                    var currRow = grid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder);
                    whsCode = dtPickItms.GetValue("WhsCode",currRow) ;
                }
                // These static settings must be set before OpenForm, which reads them; FormUid is
                // what OnDataSelectionAfter later receives to find this form again.
                DataSelectorForm.FormUid = FormUID;
                DataSelectorForm.DataTable = string.Format(PickAndPackResourceManager.GetResurce("BinSelector"), whsCode);
                DataSelectorForm.Title = "Bins";
                // The "AbsEntry" column here is the key OnDataSelectionAfter reads from each
                // returned row.
                DataSelectorForm.GridCaptions = new string[] { "AbsEntry", "BinCode" };
                DataSelectorForm.OpenForm(itemEvent.CFL_Event.ChooseFromListUID, itemEvent, true);
                // Cancels the built-in choose-from-list so only the selector form opens.
                SetBubbleEvent(false);
                
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Reacts only to selections made for this form type, and ignores a null or empty
            // result set.
            if(evargs.MasterFormTypeEx == "DORBEFEN_POrdSrlSel" && (SortedList<int, Dictionary<string, object>>) evargs.Values != null)
            {
                if (((SortedList<int, Dictionary<string, object>>) evargs.Values).Count == 0)
                {
                    return;
                }

                // The target form may have been closed while the selector was open; a failed
                // lookup ends the handler silently.
                SAPbouiCOM.Form form;
                try
                {
                    form = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }

                try
                {
                    // The form is selected and frozen before edits, and the finally block
                    // unfreezes it even if a later step throws.
                    form.Select();
                    form.Freeze(true);

                    var grd = form.Items.Item("grdItms").Specific as SAPbouiCOM.Grid;
                    var dtItms = grd.DataTable;
                    // Stays -1 when no items row is selected, which skips the bin assignment but
                    // still switches the form mode below.
                    var lineNum = -1;

                    if (grd.Rows.SelectedRows != null && grd.Rows.SelectedRows.Count > 0)
                    {
                        var currRow = grd.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder);
                        lineNum = dtItms.GetValue("LineNum", currRow);
                    }

                    if (lineNum > -1)
                    {
                        // Takes the first entry of the SortedList, i.e. the smallest key, so when
                        // several bins come back only that one is used.
                        var binAbsEntry = Convert.ToInt32(((SortedList<int, Dictionary<string, object>>)evargs.Values).First().Value["AbsEntry"]);
                        var dtSelSer = form.DataSources.DataTables.Item("dtSelSer");
                        // evargs.Row is the "dtSelSer" row whose bin cell opened the selector;
                        // both the absolute entry and the readable bin code are written to it.
                        dtSelSer.SetValue("BinAbs", evargs.Row, binAbsEntry);
                        dtSelSer.SetValue("BinCode", evargs.Row, UI.Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.GetBinCode(binAbsEntry));
                        // Mirrors the bin into the pick order object so saving it later carries
                        // the same allocation as the grid.
                        foreach (var requiredItem in ((API.Documents.PickOrder.IPickOrder)FormDataHolder.GetResource(FormUID, "pOrderUdo")).RequiredItems)
                        {
                            if (requiredItem.U_LineNum == lineNum)
                            {
                                var pkLine = dtSelSer.GetValue("LineNum", evargs.Row);
                                var sNumber = dtSelSer.GetValue("ManSerial", evargs.Row);
                                var inSNumber = dtSelSer.GetValue("IntSerNum", evargs.Row);
                                var batchId = dtSelSer.GetValue("BatchId", evargs.Row);
                                // A serial matches only when manufacturer serial, internal serial
                                // and batch id all equal the grid row's values.
                                for (int i = 0; i < requiredItem.SerialNumbers.Count; i++)
                                {
                                    requiredItem.SerialNumbers.SetCurrentLine(i);
                                    if (requiredItem.SerialNumbers.manufacturerSerialNumber == sNumber &&
                                        requiredItem.SerialNumbers.InterialSerialNumber == inSNumber &&
                                        requiredItem.SerialNumbers.BatchID == batchId)
                                    {
                                        requiredItem.SerialNumbers.BinAbsEntry = binAbsEntry;
                                        // Stops at the first match within this required item, so
                                        // duplicate serial lines in one item get the bin only
                                        // once.
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Marks the form changed so the new bin is saved; in add mode the form is left
                    // in add mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                }


            }
        }

        /// <summary>
        /// Each region handles link presses for one grid; most branches cancel the default link
        /// behaviour once they have opened their own form.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region Pick Items Matrix

            // Checks only the column ID, so an "ItemCode" link in any grid on the form tries
            // OpenBom, and the default link is cancelled only when it returns true.
            if (itemEvent.ColUID == "ItemCode" && PickOrderHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
            {
                SetBubbleEvent(false);
            }

            #endregion
           
            #region Selected Serials Matrix
            // Opens the bin master data for the bin code shown in the pressed row instead of the
            // default link target.
            if(itemEvent.ItemUID == "grdSelSer" && itemEvent.ColUID =="BinCode")
            {
                var dtSelSer = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSelSer");
                CylaLia.ProcessForce.API.UI.FormOpener.OpenBinMasterData(dtSelSer.GetValue("BinCode",itemEvent.Row));

                SetBubbleEvent(false);
            }
            
            #endregion

            #region Serials Matrix

            // Like the other lookup branches, this needs the remembered items row to read the item
            // code that is written to the opened form.
            if (itemEvent.ItemUID =="grdSerials" && itemEvent.ColUID == "BatchId")
            {
                var form = itemEvent.CurrentForm;
                var selectedItemLine = _lastItemsSelectedRowids[itemEvent.FormUID];

                var dtPickItems = form.DataSources.DataTables.Item("dtPickItms");
                var dtSerial = form.DataSources.DataTables.Item("dtSerials");

                string itemCode = dtPickItems.GetValue("ItemCode",selectedItemLine);
                string batchID = dtSerial.GetValue("BatchId",itemEvent.Row);

                // Activates menu 12034 and expects the active form to then be of type 65051; if it
                // is not, the handler returns without cancelling the default link.
                ConnectionHolder.Application.Menus.Item("12034").Activate();
                var fm = ConnectionHolder.Application.Forms.ActiveForm;
                if (fm.Type != 65051)
                    return;

                // Field "4" receives the item code and field "55" the batch id, then item "1" of
                // that form is clicked; the finally block unfreezes and cancels the default link
                // even when a field write fails.
                try
                {
                    fm.Freeze(true);
                    ((SAPbouiCOM.EditText) fm.Items.Item("4").Specific).Value = itemCode;
                    ((SAPbouiCOM.EditText)fm.Items.Item("55").Specific).Value = batchID;
                    fm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                }
                finally
                {
                    fm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }

            if(itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID == "ManSerial")
            {
                OpenSerialNumberSapForm(itemEvent, "ManSerial");
                return;
            }
           
            // An empty serial type lets OpenSerialNumberSapForm choose which identifier of the row
            // to search by.
            if(itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID == "SysNum")
            {
                OpenSerialNumberSapForm(itemEvent,"");
                return;
            }
            // Reads the internal serial from "dtSerials" column "IntSerial" and writes it to field
            // "54".
            if(itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID == "IntSerial")
            {
                var form = itemEvent.CurrentForm;
                var selectedItemLine = _lastItemsSelectedRowids[itemEvent.FormUID];

                var dtPickItems = form.DataSources.DataTables.Item("dtPickItms");
                var dtSerial = form.DataSources.DataTables.Item("dtSerials");

                string itemCode = dtPickItems.GetValue("ItemCode", selectedItemLine);
                string iSerial = dtSerial.GetValue("IntSerial", itemEvent.Row);

                ConnectionHolder.Application.Menus.Item("12034").Activate();
                var fm = ConnectionHolder.Application.Forms.ActiveForm;
                if (fm.Type != 65051)
                    return;

                try
                {
                    fm.Freeze(true);
                    ((SAPbouiCOM.EditText)fm.Items.Item("4").Specific).Value = itemCode;
                    ((SAPbouiCOM.EditText)fm.Items.Item("54").Specific).Value = iSerial;
                    fm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                }
                finally
                {
                    fm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            
            #endregion
            #region Selected serials

            // The selected-serials grid names its internal serial column "IntSerNum", unlike
            // "IntSerial" in the available-serials grid, but it fills the same field "54".
            if (itemEvent.ItemUID == "grdSelSer" && itemEvent.ColUID == "IntSerNum")
            {
                var form = itemEvent.CurrentForm;
                var selectedItemLine = _lastItemsSelectedRowids[itemEvent.FormUID];

                var dtPickItems = form.DataSources.DataTables.Item("dtPickItms");
                var dtSerial = form.DataSources.DataTables.Item("dtSelSer");

                string itemCode = dtPickItems.GetValue("ItemCode", selectedItemLine);
                string iSerial = dtSerial.GetValue("IntSerNum", itemEvent.Row);

                ConnectionHolder.Application.Menus.Item("12034").Activate();
                var fm = ConnectionHolder.Application.Forms.ActiveForm;
                if (fm.Type != 65051)
                    return;

                try
                {
                    fm.Freeze(true);
                    ((SAPbouiCOM.EditText)fm.Items.Item("4").Specific).Value = itemCode;
                    ((SAPbouiCOM.EditText)fm.Items.Item("54").Specific).Value = iSerial;
                    fm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                }
                finally
                {
                    fm.Freeze(false);
                    SetBubbleEvent(false);
                }
                }
            // Manufacturer serial of a selected serial goes to field "53".
            if (itemEvent.ItemUID == "grdSelSer" && itemEvent.ColUID == "ManSerial")
            {
                var form = itemEvent.CurrentForm;
                var selectedItemLine = _lastItemsSelectedRowids[itemEvent.FormUID];

                var dtPickItems = form.DataSources.DataTables.Item("dtPickItms");
                var dtSerial = form.DataSources.DataTables.Item("dtSelSer");

                string itemCode = dtPickItems.GetValue("ItemCode", selectedItemLine);
                string mSerial = dtSerial.GetValue("ManSerial", itemEvent.Row);

                ConnectionHolder.Application.Menus.Item("12034").Activate();
                var fm = ConnectionHolder.Application.Forms.ActiveForm;
                if (fm.Type != 65051)
                    return;

                try
                {
                    fm.Freeze(true);
                    ((SAPbouiCOM.EditText)fm.Items.Item("4").Specific).Value = itemCode;
                    ((SAPbouiCOM.EditText)fm.Items.Item("53").Specific).Value = mSerial;
                    fm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                }
                finally
                {
                    fm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            // Batch id of a selected serial goes to field "55", same as the batch link in the
            // available-serials grid.
            if (itemEvent.ItemUID == "grdSelSer" && itemEvent.ColUID == "BatchId")
            {
                var form = itemEvent.CurrentForm;
                var selectedItemLine = _lastItemsSelectedRowids[itemEvent.FormUID];

                var dtPickItems = form.DataSources.DataTables.Item("dtPickItms");
                var dtSerial = form.DataSources.DataTables.Item("dtSelSer");

                string itemCode = dtPickItems.GetValue("ItemCode", selectedItemLine);
                string batch = dtSerial.GetValue("BatchId", itemEvent.Row);

                ConnectionHolder.Application.Menus.Item("12034").Activate();
                var fm = ConnectionHolder.Application.Forms.ActiveForm;
                if (fm.Type != 65051)
                    return;

                try
                {
                    fm.Freeze(true);
                    ((SAPbouiCOM.EditText)fm.Items.Item("4").Specific).Value = itemCode;
                    ((SAPbouiCOM.EditText)fm.Items.Item("55").Specific).Value = batch;
                    fm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                }
                finally
                {
                    fm.Freeze(false);
                    SetBubbleEvent(false);
                }
                }
            #endregion
        }

        /// <summary>
        /// Reads from "dtSerials" only, so it serves links in the available-serials grid; field
        /// "53" takes manufacturer serials, "54" internal serials and "55" batch ids.
        /// </summary>
        private void OpenSerialNumberSapForm(PItemEvent itemEvent, string serialType)
        {
            var form = itemEvent.CurrentForm;
            var selectedItemLine = _lastItemsSelectedRowids[itemEvent.FormUID];

            var dtPickItems = form.DataSources.DataTables.Item("dtPickItms");
            var dtSerial = form.DataSources.DataTables.Item("dtSerials");

            string itemCode = dtPickItems.GetValue("ItemCode", selectedItemLine);
            string sNumber ="";

            // With no type given it falls back in order: manufacturer serial, then internal
            // serial, then batch id; a row with an empty manufacturer serial and a filled internal
            // serial is searched through field "54".
            if(string.IsNullOrEmpty(serialType))
            {
                sNumber = dtSerial.GetValue("ManSerial", itemEvent.Row);
                if(!string.IsNullOrEmpty(sNumber))
                {
                    serialType = "ManSerial";
                }
                else
                {
                    sNumber = dtSerial.GetValue("IntSerial", itemEvent.Row);
                    if (!string.IsNullOrEmpty(sNumber))
                    {
                        serialType = "IntSerial";
                    }
                    else
                    {
                        sNumber = dtSerial.GetValue("BatchId", itemEvent.Row);
                        if (!string.IsNullOrEmpty(sNumber))
                        {
                            // If all three values are empty, serialType stays empty and only the
                            // item code is filled before the click.
                            serialType = "BatchId";
                        }
                    }
                }
            }
            else
            {
                // With a type given, the column of that name is read and the matching field below
                // is filled.
                sNumber = dtSerial.GetValue(serialType, itemEvent.Row);
            }
            ConnectionHolder.Application.Menus.Item("12034").Activate();
            var fm = ConnectionHolder.Application.Forms.ActiveForm;
            // When the activated form is not of type 65051 the method returns before the finally
            // block, so the default link is not cancelled.
            if (fm.Type != 65051)
                return;
            try
            {
                fm.Freeze(true);
                ((SAPbouiCOM.EditText)fm.Items.Item("4").Specific).Value = itemCode;
                // At most one identifier field is filled, chosen by serialType, before item "1" is
                // clicked.
                if(serialType == "ManSerial")
                {
                    ((SAPbouiCOM.EditText)fm.Items.Item("53").Specific).Value = sNumber;
                }
                if (serialType == "IntSerial")
                {
                    ((SAPbouiCOM.EditText)fm.Items.Item("54").Specific).Value = sNumber;
                }
                if (serialType == "BatchId")
                {
                    ((SAPbouiCOM.EditText)fm.Items.Item("55").Specific).Value = sNumber;
                }
                fm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
            }
            finally
            {
                // Always unfreezes and cancels the default link once the lookup form has been
                // filled.
                fm.Freeze(false);
                SetBubbleEvent(false);
            }
        }
        

        
    }
}
