/*
 * Handles item events for forms of type DORBEFEN_POrdSrlSel, which show pick order lines in
 * grdItms, serials in grdSerials and chosen serials in grdSelSer, and passes most of the serial
 * and quantity work to PickOrderHelper. Clicking a row in grdItms loads that line's serials and
 * records the row under the form UID. The copy buttons, auto-select and the serial links all read
 * that recorded row, so they expect an item row to have been clicked first. Bin choices come back
 * from a separate data selector form and are written both to the dtSelSer table and to the pick
 * order object kept in FormDataHolder under "pOrderUdo". Pressing button 1 in update mode pushes
 * picked quantities and bin allocations back into the parent form whose UID is held in udsFather.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Forms.SAPMasterDataForms.SerialNumber.TypeSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Constants;
using CylaLia.Core.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Helpers.PickAndPack.Messages;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Serials
{
    /// <summary>
    /// The form type given here is the same string that HandleEvent and OnDataSelectionAfter
    /// compare against.
    /// </summary>
    [EnableEvent("DORBEFEN_POrdSrlSel")]
    internal class PickOrderSerialSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Static, so one saved caption is shared by every open instance of the form;
        /// ReloadAutoSelectButton fills it on initialize and writes it back afterwards.
        /// </summary>
        private static string AutoSelectCaption = string.Empty;

        /// <summary>
        /// Maps each form UID to the grdItms row last clicked on that form, so several open
        /// instances keep separate selections. Entries are only added by a click on grdItms in
        /// OnItemPressedBefore.
        /// </summary>
        private Dictionary<string, int> _lastItemsSelectedRowids;

        /// <summary>
        /// Layout data read from the form's XML definition; OnFormResizeAfter uses it to reposition
        /// items.
        /// </summary>
        private FormResizeInfo formresizer;

        /// <summary>
        /// Creates the per-form row map and loads the resize layout, so a missing or unreadable
        /// layout file surfaces when the handler is constructed.
        /// </summary>
        public PickOrderSerialSelectorEventHandler()
        {
            _lastItemsSelectedRowids = new Dictionary<string, int>();
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current directory, so the handler depends
                // on the application being started from its install folder.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "/UI/Forms/Custom/PickOrderSelector/Serials/DORBEFEN_PickOrderSerialSelector.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before SAP processes a press. Each check below tests ItemUID on its own, so only
        /// the branch for the pressed item runs, except for grdSerials clicks outside the row
        /// header, which return early.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // On press the button shows the "2" image, and OnItemPressedAfter restores the
                // normal one, giving a pressed look.
                if (itemEvent.ItemUID == "btnCpyLeft")
                {
                    ((PictureBox)(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific)).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\left2.bmp");
                    // Uses the row stored at the grdItms branch below, so the helper works on the
                    // pick line the user last clicked on this form.
                    PickOrderHelper.RemoveSelectedSerialFromPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                }

                // Cancels every grdSerials click outside the row header. As a result the
                // row-selection branch further down only ever runs for clicks on the RowsHeader
                // column.
                if ((itemEvent.ItemUID == "grdSerials") && (itemEvent.ColUID != "RowsHeader"))
                {
                    SetBubbleEvent(false);
                    return;
                }
                if (itemEvent.ItemUID == "btnCpyRght")
                {
                    ((PictureBox)(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific)).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\right2.bmp");
                    PickOrderHelper.SelectSerialForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                }

                // Reached only for RowsHeader clicks, so selecting a serial row is done here by
                // hand in place of SAP's default cell click.
                if (itemEvent.ItemUID == "grdSerials" && itemEvent.Row > -1)
                {
                    var sapGrid = (Grid)(itemEvent.CurrentForm.Items.Item("grdSerials").Specific);
                    sapGrid.Rows.SelectedRows.Add(itemEvent.Row);
                }

                // Selecting an item row loads its serials and records the row for this form. The
                // recorded value is the grid row index, not the line number.
                if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
                {
                    var sapGrid = (Grid)(itemEvent.CurrentForm.Items.Item("grdItms").Specific);
                    sapGrid.Rows.SelectedRows.Add(itemEvent.Row);
                    PickOrderHelper.LoadSerialsForSelectedLine(itemEvent.CurrentForm, itemEvent.Row);
                    _lastItemsSelectedRowids[itemEvent.FormUID] = itemEvent.Row;
                }
                // Button 1 in update mode writes this form's serial picks back into the pick order
                // object before the parent form is refreshed from it.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    PickOrderHelper.UpdatePickedQtyOnPickOrder(itemEvent.CurrentForm, UpdatePickItemsType.SerialsOnly);
                    // The parent form's UID is read from the udsFather user data source, and the
                    // pick order is fetched from FormDataHolder under this form's UID.
                    var formUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").ValueEx;
                    var form = ConnectionHolder.Application.Forms.Item(formUid);
                    var order = (IPickOrder)FormDataHolder.GetResource(itemEvent.FormUID, "pOrderUdo");

                    // The parent stays frozen while bin allocations are recomputed and the whole
                    // order is reloaded into it. The finally block unfreezes it even if loading
                    // throws.
                    try
                    {
                        form.Freeze(true);
                        PickOrderHelper.FillBinLocationAllocations(order);
                        order.LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                    // Moving the parent from OK to update mode marks it as changed, so the user
                    // has to save it for the picks to persist.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                // Checked separately from the update-mode branch. Because that branch changes only
                // the parent's mode, stored resources are cleared only when this form is already
                // in OK mode.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    FormDataHolder.Clear(itemEvent.FormUID);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// With initialize true, the current caption is saved as the reference caption. Otherwise
        /// the saved caption is written back, undoing any caption change caused by picking a combo
        /// value. In both cases the list is rebuilt.
        /// </summary>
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

            // Removes entries by index 0 until the list is empty, then adds the single "All" entry
            // with a translated description, so repeated calls never build up duplicates.
            while (btn.ValidValues.Count > 0)
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);

            btn.ValidValues.Add("All", Translation.GetTranslatedMessage("DORBEFEN_PORSelectorAutoSelectAll"));
        }

        /// <summary>
        /// Only events from forms whose type string is DORBEFEN_POrdSrlSel are routed to this
        /// handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_POrdSrlSel";
        }

        /// <summary>
        /// Runs after SAP has processed the press. It restores the normal images of the copy
        /// buttons and runs auto-select for the current line.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "btnCpyLeft")
                {
                    ((PictureBox)(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific)).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\left.bmp");
                }
                if (itemEvent.ItemUID == "btnCpyRght")
                {
                    ((PictureBox)(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific)).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\right.bmp");
                }
                // The ContainsKey guard skips auto-select when no item row has been clicked on
                // this form yet.
                if (itemEvent.ItemUID == "AutoSelect" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                {

                    PickOrderHelper.AutoSelectSerialsForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reacts only when the AutoSelect combo value actually changed. The form is frozen so the
        /// per-row updates do not repaint one by one.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "AutoSelect" && itemEvent.ItemChanged)
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ButtonCombo btn = form.Items.Item("AutoSelect").Specific;
                        // "All" runs auto-select for every row of grdItms with the third argument
                        // false. With three rows, for example, the helper is called for rows 0, 1
                        // and 2.
                        if (btn.Selected.Value.Trim() == "All")
                        {
                            int selectedRow = _lastItemsSelectedRowids[itemEvent.FormUID];
                            Grid grdItems = itemEvent.CurrentForm.Items.Item("grdItms").Specific;
                            for (int iter = 0; iter < grdItems.Rows.Count; iter++)
                            {
                                PickOrderHelper.AutoSelectSerialsForPick(itemEvent.CurrentForm, iter, false);
                            }
                            // After the loop, the serials of the row the user had selected are
                            // loaded again, so the serial grids show that line rather than the
                            // last row processed.
                            PickOrderHelper.LoadSerialsForSelectedLine(itemEvent.CurrentForm, selectedRow, false);
                        }
                        // Runs whatever value was chosen, restoring the saved caption and leaving
                        // "All" as the only entry.
                        ReloadAutoSelectButton(btn, false);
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
        /// Resizing is skipped while the form is hidden. The form is passed by ref because Resize
        /// takes it that way.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces the standard CFL_Bin choose-from-list with the custom DataSelectorForm,
        /// filtered by the warehouse of the selected pick line.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_Bin")
                {
                    var pickItms = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms");
                    var grdItems = (itemEvent.CurrentForm.Items.Item("grdItms").Specific as Grid);
                    string whCode = "";
                    // The warehouse comes from dtPickItms at the first selected grdItms row in row
                    // order. With no selected row it stays an empty string and is still passed to
                    // the query.
                    if (grdItems.Rows.SelectedRows != null && grdItems.Rows.SelectedRows.Count > 0)
                    {
                        var row = grdItems.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                        whCode = (string)pickItms.GetValue("WhsCode", row);
                    }

                    // The static DataSelectorForm settings (owner form, query, title, column
                    // captions) are all set before OpenForm is called. The query is the
                    // "BinSelector" resource with the warehouse code put in place of its format
                    // slot.
                    DataSelectorForm.FormUid = FormUID;
                    DataSelectorForm.DataTable = string.Format(PickAndPackResourceManager.GetResurce("BinSelector"), whCode);
                    DataSelectorForm.Title = "Bins";
                    DataSelectorForm.GridCaptions = new string[] { "AbsEntry", "BinCode" };
                    DataSelectorForm.OpenForm(itemEvent.CFL_Event.ChooseFromListUID, itemEvent);
                    // Cancels the standard choose-from-list so only the custom selector appears.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Receives the bin picked in the custom selector. Only the first returned value is used,
        /// and its AbsEntry is written to the dtSelSer row given by evargs.Row.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (evargs.MasterFormTypeEx == "DORBEFEN_POrdSrlSel" && evargs.Values != null)
                {
                    // A null or empty selection changes nothing.
                    if (evargs.Values.Count == 0)
                        return;
                    SAPbouiCOM.Form form;
                    try
                    {
                        // If the form UID can no longer be found, for instance because the form
                        // was closed, the selection is dropped quietly.
                        form = ConnectionHolder.Application.Forms.Item(FormUID);
                    }
                    catch
                    {
                        return;
                    }

                    try
                    {
                        form.Select();
                        form.Freeze(true);

                        var grdItms = (form.Items.Item("grdItms")).Specific as Grid;
                        var dtItms = grdItms.DataTable;
                        // LineNum stays -1 when no item row is selected. In that case no bin is
                        // written anywhere, but the mode change below still runs.
                        int lineNum = -1;
                        if (grdItms.Rows.SelectedRows != null && grdItms.Rows.SelectedRows.Count > 0)
                        {
                            var row = grdItms.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                            lineNum = dtItms.GetValue("LineNum", row);
                        }

                        if (lineNum > -1)
                        {
                            // AbsEntry is converted to int. The bin code shown in the grid is
                            // looked up again from that AbsEntry rather than taken from the
                            // selector row.
                            var binInfo = evargs.Values.First();
                            var binAbsEntry = Convert.ToInt32(binInfo.Value["AbsEntry"]);
                            var dtSer = form.DataSources.DataTables.Item("dtSelSer");
                            dtSer.SetValue("BinAbs", evargs.Row, binAbsEntry);
                            dtSer.SetValue("BinCode", evargs.Row, PickReceiptBinController.GetBinCode(binAbsEntry));

                            var pickOrder = ((IPickOrder)FormDataHolder.GetResource(FormUID, "pOrderUdo"));
                            // Updates the pick order object as well as the grid. Each required
                            // item whose U_LineNum matches is searched for the serial with the
                            // same manufacturer serial, internal serial and batch ID as the chosen
                            // dtSelSer row.
                            foreach (var ri in pickOrder.RequiredItems)
                            {
                                if (ri.U_LineNum == lineNum)
                                {
                                    var mansn = (string)dtSer.GetValue("ManSerial", evargs.Row);
                                    var intsn = (string)dtSer.GetValue("IntSerial", evargs.Row);
                                    var batchId = (string)dtSer.GetValue("BatchId", evargs.Row);
                                    for (int i = 0; i < ri.SerialNumbers.Count; i++)
                                    {
                                        // SetCurrentLine moves the serial collection's cursor, so
                                        // the fields read next belong to line i. The break stops
                                        // at the first serial whose three fields all match.
                                        ri.SerialNumbers.SetCurrentLine(i);
                                        if (ri.SerialNumbers.manufacturerSerialNumber == mansn && ri.SerialNumbers.InterialSerialNumber == intsn && ri.SerialNumbers.BatchID == batchId)
                                        {
                                            ri.SerialNumbers.BinAbsEntry = binAbsEntry;
                                            break;
                                        }
                                    }
                                }
                            }


                        }

                        // Marks the form as changed unless it is in add mode, so that button 1
                        // takes the update path in OnItemPressedBefore.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;

                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Link arrows either open the BOM for an ItemCode column or open the SAP serial number
        /// form filtered to the clicked serial.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This check does not look at ItemUID, so any grid column named ItemCode goes
                // here. The link is cancelled only when OpenBom returns true.
                if (itemEvent.ColUID == "ItemCode")
                {
                    if (PickOrderHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
                        SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdSerials")
                {

                    switch (itemEvent.ColUID)
                    {
                        case "ManSerial":
                            // ManSerial in grdSerials goes through the shared helper with a fixed
                            // type. SysNum below lets the helper choose the type from whichever
                            // field is filled.
                            OpenSerialNumberSapForm(itemEvent, "ManSerial");
                            break;
                        case "IntSerial":
                            {
                                var form = itemEvent.CurrentForm;
                                // The item code comes from the last clicked pick line, not from
                                // the serial row. The serial value is read from dtSerials at the
                                // clicked row.
                                var selectedRow = _lastItemsSelectedRowids[itemEvent.FormUID];
                                var pickItms = form.DataSources.DataTables.Item("dtPickItms");
                                var serials = form.DataSources.DataTables.Item("dtSerials");
                                var itemCode = (string)pickItms.GetValue("ItemCode", selectedRow);
                                var value = (string)serials.GetValue("IntSerial", itemEvent.Row);
                                // Opens menu 12034 and continues only when the active form then
                                // has type 65051. Item 4 gets the item code, item 54 gets the
                                // internal serial, and item 1 is clicked.
                                ConnectionHolder.Application.Menus.Item("12034").Activate();
                                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                                if (frm.Type == 65051)
                                {
                                    try
                                    {
                                        frm.Freeze(true);
                                        (frm.Items.Item("4").Specific as EditText).Value = itemCode;
                                        (frm.Items.Item("54").Specific as EditText).Value = value;
                                        frm.Items.Item("1").Click();
                                    }
                                    finally
                                    {
                                        // Bubbling is cancelled in finally, so the default link
                                        // action is suppressed even if filling the form throws. It
                                        // is not suppressed when the active form type does not
                                        // match.
                                        frm.Freeze(false);
                                        SetBubbleEvent(false);
                                    }
                                }
                            }
                            break;

                        case "BatchId":
                            {
                                var form = itemEvent.CurrentForm;
                                // Same flow as the IntSerial case, but the batch ID is written to
                                // item 55.
                                var selectedRow = _lastItemsSelectedRowids[itemEvent.FormUID];
                                var pickItms = form.DataSources.DataTables.Item("dtPickItms");
                                var serials = form.DataSources.DataTables.Item("dtSerials");
                                var itemCode = (string)pickItms.GetValue("ItemCode", selectedRow);
                                var value = (string)serials.GetValue("BatchId", itemEvent.Row);
                                ConnectionHolder.Application.Menus.Item("12034").Activate();
                                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                                if (frm.Type == 65051)
                                {
                                    try
                                    {
                                        frm.Freeze(true);
                                        (frm.Items.Item("4").Specific as EditText).Value = itemCode;
                                        (frm.Items.Item("55").Specific as EditText).Value = value;
                                        frm.Items.Item("1").Click();
                                    }
                                    finally
                                    {
                                        frm.Freeze(false);
                                        SetBubbleEvent(false);
                                    }
                                }
                            }
                            break;
                        case "SysNum":
                            OpenSerialNumberSapForm(itemEvent, "");
                            break;
                        default:
                            break;
                    }
                }

                // The grdSelSer cases read their values from dtSelSer, while the item code still
                // comes from dtPickItms at the last clicked pick line.
                if (itemEvent.ItemUID == "grdSelSer")
                {

                    switch (itemEvent.ColUID)
                    {
                        case "ManSerial":
                            {
                                var form = itemEvent.CurrentForm;
                                // The manufacturer serial is read from dtSelSer and written to
                                // item 53 of the type 65051 form before item 1 is clicked.
                                var selectedRow = _lastItemsSelectedRowids[itemEvent.FormUID];
                                var pickItms = form.DataSources.DataTables.Item("dtPickItms");
                                var serials = form.DataSources.DataTables.Item("dtSelSer");
                                var itemCode = (string)pickItms.GetValue("ItemCode", selectedRow);
                                var value = (string)serials.GetValue("ManSerial", itemEvent.Row);
                                ConnectionHolder.Application.Menus.Item("12034").Activate();
                                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                                if (frm.Type == 65051)
                                {
                                    try
                                    {
                                        frm.Freeze(true);
                                        (frm.Items.Item("4").Specific as EditText).Value = itemCode;
                                        (frm.Items.Item("53").Specific as EditText).Value = value;
                                        frm.Items.Item("1").Click();
                                    }
                                    finally
                                    {
                                        frm.Freeze(false);
                                        SetBubbleEvent(false);
                                    }
                                }

                            }
                            break;
                        case "IntSerial":
                            {
                                var form = itemEvent.CurrentForm;
                                // Internal serial from dtSelSer goes to item 54, with the same
                                // freeze and cancel pattern as above.
                                var selectedRow = _lastItemsSelectedRowids[itemEvent.FormUID];
                                var pickItms = form.DataSources.DataTables.Item("dtPickItms");
                                var serials = form.DataSources.DataTables.Item("dtSelSer");
                                var itemCode = (string)pickItms.GetValue("ItemCode", selectedRow);
                                var value = (string)serials.GetValue("IntSerial", itemEvent.Row);
                                ConnectionHolder.Application.Menus.Item("12034").Activate();
                                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                                if (frm.Type == 65051)
                                {
                                    try
                                    {
                                        frm.Freeze(true);
                                        (frm.Items.Item("4").Specific as EditText).Value = itemCode;
                                        (frm.Items.Item("54").Specific as EditText).Value = value;
                                        frm.Items.Item("1").Click();
                                    }
                                    finally
                                    {
                                        frm.Freeze(false);
                                        SetBubbleEvent(false);
                                    }
                                }
                            }
                            break;

                        case "BatchId":
                            {
                                var form = itemEvent.CurrentForm;
                                // Batch ID from dtSelSer goes to item 55, with the same freeze and
                                // cancel pattern as above.
                                var selectedRow = _lastItemsSelectedRowids[itemEvent.FormUID];
                                var pickItms = form.DataSources.DataTables.Item("dtPickItms");
                                var serials = form.DataSources.DataTables.Item("dtSelSer");
                                var itemCode = (string)pickItms.GetValue("ItemCode", selectedRow);
                                var value = (string)serials.GetValue("BatchId", itemEvent.Row);
                                ConnectionHolder.Application.Menus.Item("12034").Activate();
                                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                                if (frm.Type == 65051)
                                {
                                    try
                                    {
                                        frm.Freeze(true);
                                        (frm.Items.Item("4").Specific as EditText).Value = itemCode;
                                        (frm.Items.Item("55").Specific as EditText).Value = value;
                                        frm.Items.Item("1").Click();
                                    }
                                    finally
                                    {
                                        frm.Freeze(false);
                                        SetBubbleEvent(false);
                                    }
                                }
                            }
                            break;
                        case "SysNum":
                            // SysNum here uses the shared helper, which reads its value from
                            // dtSerials at the clicked row.
                            OpenSerialNumberSapForm(itemEvent, "");
                            break;
                        case "BinCode":
                            // The bin code in the clicked dtSelSer row opens the bin master data,
                            // and the default link action is cancelled.
                            var binsDataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSelSer");
                            FormOpener.OpenBinMasterData((string)binsDataTable.GetValue(itemEvent.ColUID, itemEvent.Row));
                            SetBubbleEvent(false);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// With an explicit serialType, reads that column from dtSerials. With an empty one, picks
        /// the first non-empty of ManSerial, IntSerial and BatchId. For example, ManSerial "" and
        /// IntSerial "A1" gives type IntSerial and value "A1".
        /// </summary>
        private void OpenSerialNumberSapForm(PItemEvent itemEvent, string serialType)
        {
            var form = itemEvent.CurrentForm;
            // Looks up the row recorded by the last grdItms click on this form, and reads the item
            // code for that pick line.
            var selectedRow = _lastItemsSelectedRowids[itemEvent.FormUID];
            var pickItms = form.DataSources.DataTables.Item("dtPickItms");
            var serials = form.DataSources.DataTables.Item("dtSerials");
            var itemCode = (string)pickItms.GetValue("ItemCode", selectedRow);
            string value = "";
            if (string.IsNullOrEmpty(serialType))
            {
                value = (string)serials.GetValue("ManSerial", itemEvent.Row);
                if (!string.IsNullOrEmpty(value))
                {
                    serialType = "ManSerial";
                }
                else
                {
                    value = (string)serials.GetValue("IntSerial", itemEvent.Row);
                    if (!string.IsNullOrEmpty(value))
                    {
                        serialType = "IntSerial";
                    }
                    else
                    {
                        // If all three columns are empty, serialType stays empty, so only the item
                        // code is filled in before item 1 is clicked.
                        value = (string)serials.GetValue("BatchId", itemEvent.Row);
                        if (!string.IsNullOrEmpty(value))
                        {
                            serialType = "BatchId";
                        }
                    }
                }
            }
            else
            {
                value = (string)serials.GetValue(serialType, itemEvent.Row);
            }
            ConnectionHolder.Application.Menus.Item("12034").Activate();
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            // Returns before cancelling bubbling, so the default link action still runs when the
            // expected form did not open.
            if (frm.Type != 65051) //Serial number form
                return;
            try
            {
                frm.Freeze(true);
                (frm.Items.Item("4").Specific as EditText).Value = itemCode;
                // Values go to item 53 for ManSerial, 54 for IntSerial and 55 for BatchId. At most
                // one of these checks matches.
                if (serialType == "ManSerial")
                {
                    (frm.Items.Item("53").Specific as EditText).Value = value;
                }
                if (serialType == "IntSerial")
                {
                    (frm.Items.Item("54").Specific as EditText).Value = value;
                }
                if (serialType == "BatchId")
                {
                    (frm.Items.Item("55").Specific as EditText).Value = value;
                }
                frm.Items.Item("1").Click();
            }
            finally
            {
                // Unfreezing and cancelling the default link action happen in finally, so both
                // take place even if setting a field throws.
                frm.Freeze(false);
                SetBubbleEvent(false);
            }
        }
    }
}
