/*
 * Handles item events for the serial selector form of type DORBEFEN_POrdSrlSel, which works beside
 * a pick order form. A per-form dictionary remembers the grdItms row last pressed. The copy
 * buttons, auto-select and the serial link handlers read that row to know which pick line they act
 * on, so a grdItms row needs to be pressed before they are used. Pressing item 1 in update mode
 * writes the picked serials to the pick order object held in FormDataHolder and reloads it on the
 * parent form named in udsFather. Bin choose-from-list requests open a data selector form, whose
 * answer comes back through OnDataSelectionAfter and is written to the serial row and to the
 * matching serial on the pick order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Packages.MassScale;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Serials
{
    [EnableEvent("DORBEFEN_POrdSrlSel")]
    partial class PickOrderSerialSelectorEventHandler : ApplicationItemEvent
    {
        public PickOrderSerialSelectorEventHandler()
        {
            // Keyed by form UID, so several open selector forms each keep their own last pressed
            // grdItms row. Only OnItemPressedBefore fills it.
            _lastItemsSelectedRowids = new Dictionary<string, int>();
            // Loads the resize layout once per handler instance, and OnFormResizeAfter reuses it
            // for every resize.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout XML is read from a path relative to the working directory, so it
                // depends on where the process was started.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "/UI/Forms/Custom/PickOrderSelector/Serials/" + "DORBEFEN_PickOrderSerialSelector.xml");         
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before SAP processes a press. The checks are separate if statements, so one press
        /// can match more than one, and order matters only where an earlier branch returns.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                //Open Copy Buttons image
                if (itemEvent.ItemUID == "btnCpyLeft")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\left2.bmp");
                    // The pressed image is shown first, then the selected serial is moved back out
                    // of the pick line remembered for this form.
                    PickOrderHelper.RemoveSelectedSerialFromPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                }
                
                //Select Serial Row
                if (itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID!= "RowsHeader")
                {
                    // Presses on serial grid cells other than the row header are cancelled here
                    // and the method returns, so the row-selection branch below only runs for
                    // presses on the RowsHeader column.
                    SetBubbleEvent(false);
                    return;
                }
                //Open Copy Buttons image
                if (itemEvent.ItemUID == "btnCpyRght")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\right2.bmp");
                    // Adds the selected serial to the pick line remembered for this form.
                    PickOrderHelper.SelectSerialForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID], true);
                }
                
                //Select Row
                if (itemEvent.ItemUID == "grdSerials" && itemEvent.Row > -1)
                {

                    (itemEvent.CurrentForm.Items.Item("grdSerials").Specific as Grid).Rows.SelectedRows.Add(itemEvent.Row);
                }
                // Only rows 0 and up are handled, so a header press with row -1 is ignored. The
                // row is selected and its serials are loaded before it is stored as this form's
                // remembered line.
                if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
                {
                    (itemEvent.CurrentForm.Items.Item("grdItms").Specific as Grid).Rows.SelectedRows.Add(itemEvent.Row);
                    PickOrderHelper.LoadSerialsForSelectedLine(itemEvent.CurrentForm, itemEvent.Row, true);
                    _lastItemsSelectedRowids[itemEvent.FormUID] = itemEvent.Row;
                }

                // Item 1 in update mode: picked serial quantities are written into the pick order
                // object before it is reloaded on the parent form.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    PickOrderHelper.UpdatePickedQtyOnPickOrder(itemEvent.CurrentForm, UpdatePickItemsType.SerialsOnly);
                    // udsFather holds the UID of the form that opened this selector, and that
                    // form, not this one, receives the reloaded data.
                    string pickOrderForm = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").ValueEx;
                    Form pOrderSerialSelectorForm = ConnectionHolder.Application.Forms.Item(pickOrderForm);
                    IPickOrder pickOrder = FormDataHolder.GetResource(itemEvent.FormUID, "pOrderUdo");
                    try
                    {
                        // Freezing stops redraws while bin allocations are filled and the object
                        // is loaded; the finally block unfreezes even if loading throws.
                        pOrderSerialSelectorForm.Freeze(true);
                        
                        PickOrderHelper.FillBinLocationAllocations(pickOrder);
                        

                        (pickOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(pOrderSerialSelectorForm);
                    }
                    finally
                    {
                        pOrderSerialSelectorForm.Freeze(false);
                    }
                    // A parent left in OK mode is switched to update mode so the loaded changes
                    // can be saved there. Other modes are left as they are.
                    if (pOrderSerialSelectorForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        pOrderSerialSelectorForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }

                //Clear Data Holder
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    // On item 1 in OK mode, the resources stored for this form, including
                    // pOrderUdo, are dropped.
                    FormDataHolder.Clear(itemEvent.FormUID);
                }
            } catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Static, so it is shared by every form this handler serves. It holds the caption captured
        /// by the most recent initialize call.
        /// </summary>
        static string AutoSelectCaption = String.Empty;

        /// <summary>
        /// With initialize, the button's current caption is stored; otherwise the stored caption is
        /// put back after a selection. Either way the list is emptied and refilled with a single
        /// All entry.
        /// </summary>
        internal static void ReloadAutoSelectButton(ButtonCombo btn, bool initialize = false)
        {
            if(initialize)
                AutoSelectCaption = btn.Caption;
            else
                btn.Caption = AutoSelectCaption;
            // Entries are removed at index 0 until none remain, because each removal shifts the
            // rest down.
            while (btn.ValidValues.Count > 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.ValidValues.Add("All", Translation.GetTranslatedMessage("DORBEFEN_PORSelectorAutoSelectAll"));
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type DORBEFEN_POrdSrlSel are claimed by this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_POrdSrlSel";
            } catch (Exception exc)
            {
                throw;
            }
            
        }

        /// <summary>
        /// After the press, the copy buttons get their normal pictures back, pairing with the
        /// pressed pictures set in OnItemPressedBefore.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                //Close Copy Buttons image
                if (itemEvent.ItemUID == "btnCpyLeft")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\left.bmp");
                }
                //Close Copy Buttons image
                if (itemEvent.ItemUID == "btnCpyRght")
                {
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\right.bmp");
                }

                if (itemEvent.ItemUID == "AutoSelect")
                {
                    // Pressing the AutoSelect button itself auto-selects serials for the
                    // remembered line only; the combo path below covers every line.
                    PickOrderHelper.AutoSelectSerialsForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID], true);
                }
            } catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only when ItemChanged is set on the AutoSelect event.
                if (itemEvent.ItemUID == "AutoSelect" && itemEvent.ItemChanged)
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ButtonCombo btn = form.Items.Item("AutoSelect").Specific;
                        // All is the entry that ReloadAutoSelectButton puts in the list.
                        if (btn.Selected.Value.Trim() == "All")
                        {
                            //select lastly selected line
                            int lineNum = _lastItemsSelectedRowids[itemEvent.FormUID];
                            Grid grdItms = itemEvent.CurrentForm.Items.Item("grdItms").Specific;
                            for (int i = 0; i < grdItms.Rows.Count; ++i)
                            {
                                PickOrderHelper.AutoSelectSerialsForPick(itemEvent.CurrentForm, i, false);
                            }
                            PickOrderHelper.LoadSerialsForSelectedLine(itemEvent.CurrentForm, lineNum, false);
                        }
                        // The list and caption are rebuilt after any change, even when the
                        // selected value is not All.
                        ReloadAutoSelectButton(btn);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                // Hidden forms are skipped, and the form is handed to formresizer by ref.
                if (itemEvent.CurrentForm.Visible)
                {
                    var selForm = itemEvent.CurrentForm;
                    formresizer.Resize(ref  selForm);
                }
                    
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // CFL_Bin requests are answered by a data selector form instead of SAP's own list,
                // and the standard event is cancelled.
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_Bin")
                {
                    var sAPSelectedPickData = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms");

                    var grdItms = itemEvent.CurrentForm.Items.Item("grdItms").Specific as Grid;
                    var whsCode = "";

                    // The warehouse comes from the first selected grdItms row in row order. With
                    // no selection, whsCode stays empty and is still formatted into the query.
                    if (grdItms.Rows.SelectedRows != null && grdItms.Rows.SelectedRows.Count > 0)
                    {
                        var selectedRowInGrid = grdItms.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                        whsCode = sAPSelectedPickData.GetValue("WhsCode", selectedRowInGrid);
                    }

                    // The data selector is configured through static members, so all of these are
                    // set before OpenForm is called.
                    Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                    // The BinSelector resource is used as a format string whose first placeholder
                    // receives the warehouse code.
                    Forms.Custom.DataSelector.DataSelectorForm.DataTable = string.Format(API.Resources.PickAndPack.PickAndPackResourceManager.GetResurce("BinSelector"), whsCode);
                    Forms.Custom.DataSelector.DataSelectorForm.Title = "Bins";
                    Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { "AbsEntry", "BinCode" };
                    Forms.Custom.DataSelector.DataSelectorForm.OpenForm(itemEvent.CFL_Event.ChooseFromListUID, itemEvent, true);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Receives the bin chosen in the data selector. It writes the bin to row evargs.Row of
        /// dtSelSer and to the matching serial on the pick order object, then puts the form in
        /// update mode unless it is in add mode.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (evargs.MasterFormTypeEx == "DORBEFEN_POrdSrlSel" && evargs.Values!=null)
                {
                    // An empty selection changes nothing.
                    if(evargs.Values.Count==0)
                        return;
                    SAPbouiCOM.Form form;
                    try
                    {
                        // If looking up the form throws, the selection is dropped without an
                        // error.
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
                        var grdItms = form.Items.Item("grdItms").Specific as Grid;
                        var sAPSelectedPickData = grdItms.DataTable;
                        // itemIndex holds the LineNum value of the selected grdItms row, not the
                        // grid row index. It stays -1 when no row is selected, and then no bin is
                        // written.
                        var itemIndex = -1;
                        if (grdItms.Rows.SelectedRows != null && grdItms.Rows.SelectedRows.Count > 0)
                        {
                            var selectedRowInGrid = grdItms.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                            itemIndex = sAPSelectedPickData.GetValue("LineNum", selectedRowInGrid);
                        }

                        if(itemIndex > -1) {
                            // Only the first chosen entry is used. Its AbsEntry is converted to an
                            // int, and the bin code is looked up from it.
                            var binData = evargs.Values.First();
                            var binAbsEntry = Convert.ToInt32(binData.Value["AbsEntry"]);
                            var sapSerialData = form.DataSources.DataTables.Item("dtSelSer");
                            sapSerialData.SetValue("BinAbs", evargs.Row, binAbsEntry);
                            sapSerialData.SetValue("BinCode", evargs.Row, Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.GetBinCode(binAbsEntry));

                            
                            var pickOrder = FormDataHolder.GetResource(FormUID,"pOrderUdo");
                            // Required items are matched by U_LineNum against the grid's LineNum.
                            // Within a match, a serial counts when its manufacturer serial,
                            // internal serial and batch ID all equal the dtSelSer row's values,
                            // and only the first such serial gets the bin.
                            foreach (IPickOrderRequiredItems item in pickOrder.RequiredItems)
                            {
                                if (item.U_LineNum == itemIndex)
                                {
                                    var manSerialBin = Convert.ToString(sapSerialData.GetValue("ManSerial", evargs.Row));
                                    var intSerNumBin = Convert.ToString(sapSerialData.GetValue("IntSerNum", evargs.Row));
                                    var batchIDBin = Convert.ToString(sapSerialData.GetValue("BatchId", evargs.Row));


                                    for (int i = 0; i < item.SerialNumbers.Count; i++)
                                    {
                                        // SetCurrentLine moves the collection's cursor, so the
                                        // property reads below refer to line i.
                                        item.SerialNumbers.SetCurrentLine(i);
                                        if (item.SerialNumbers.manufacturerSerialNumber == manSerialBin &&
                                              item.SerialNumbers.InterialSerialNumber == intSerNumBin &&
                                              item.SerialNumbers.BatchID == batchIDBin)
                                        {
                                            item.SerialNumbers.BinAbsEntry = binAbsEntry;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // This runs even when itemIndex was -1 and nothing was written, so the
                        // form is still put in update mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles link arrows. Each serial or batch branch takes the item code from dtPickItms at
        /// the remembered line, reads one value from the pressed row, activates menu 12034, and
        /// fills the active form and clicks its item 1 only when the form's type is 65051.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "ItemCode")
                {
                    // Default link handling is cancelled only when OpenBom returns true.
                    if(PickOrderHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
                        SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdSelSer" && itemEvent.ColUID == "BinCode")
                {
                    var sAPSelectedPickData = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSelSer");
                    // The bin code in dtSelSer at the pressed row is passed to FormOpener, and the
                    // default link is cancelled.
                    var binCode = Convert.ToString(sAPSelectedPickData.GetValue("BinCode", itemEvent.Row));
                    API.UI.FormOpener.OpenBinMasterData(binCode);
                    SetBubbleEvent(false);
                }

                // This batch check is a separate if; the else chain below starts again with the
                // ManSerial check.
                if (itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID == "BatchId")
                {

                    var formSel = itemEvent.CurrentForm;
                    var selectedRowInGrid = this._lastItemsSelectedRowids[itemEvent.FormUID];
                    var dtPrecentItemsInPack = formSel.DataSources.DataTables.Item("dtPickItms");
                    var dtSelItemsInPack = formSel.DataSources.DataTables.Item("dtSerials");

                    // The item code comes from the remembered grdItms line, while the batch comes
                    // from the pressed row of dtSerials.
                    var itemCode = Convert.ToString(dtPrecentItemsInPack.GetValue("ItemCode", selectedRowInGrid));
                    var batchNumber = Convert.ToString(dtSelItemsInPack.GetValue("BatchId", itemEvent.Row));

                    // The form opened by the menu is taken as the active form. If its type is not
                    // 65051, nothing is filled and the default link handling is not cancelled.
                    ConnectionHolder.Application.Menus.Item("12034").Activate();
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                    if (form.Type == 65051)
                    {
                        try
                        {
                            // Item 4 gets the item code and item 55 the batch, then item 1 is
                            // clicked. The finally block unfreezes and cancels the default link
                            // even if filling fails.
                            form.Freeze(true);
                            (form.Items.Item("4").Specific as SAPbouiCOM.EditText).Value = itemCode;
                            (form.Items.Item("55").Specific as SAPbouiCOM.EditText).Value = batchNumber;
                            (form.Items.Item("1") as SAPbouiCOM.IItem).Click();
                        }
                        finally
                        {
                            form.Freeze(false);
                            SetBubbleEvent(false);
                        }
                    }

                }
                if (itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID == "ManSerial")
                {
                    OpenSerialNumberSapForm(itemEvent, "ManSerial");
                }
                else if (itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID == "SysNum")
                {
                    // An empty type makes OpenSerialNumberSapForm use the first non-empty column
                    // among ManSerial, IntSerial and BatchId.
                    OpenSerialNumberSapForm(itemEvent, "");
                }
                else if (itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID == "IntSerial")
                {
                    var formSel = itemEvent.CurrentForm;
                    var selectedRowInGrid = this._lastItemsSelectedRowids[itemEvent.FormUID];
                    var dtPrecentItemsInPack = formSel.DataSources.DataTables.Item("dtPickItms");
                    var dtSelItemsInPack = formSel.DataSources.DataTables.Item("dtSerials");

                    var itemCode = Convert.ToString(dtPrecentItemsInPack.GetValue("ItemCode", selectedRowInGrid));
                    // Here the internal serial goes to item 54 of the opened form.
                    var intSerial = Convert.ToString(dtSelItemsInPack.GetValue("IntSerial", itemEvent.Row));


                    ConnectionHolder.Application.Menus.Item("12034").Activate();
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                    if (form.Type == 65051)
                    {
                        try
                        {
                            form.Freeze(true);
                            (form.Items.Item("4").Specific as SAPbouiCOM.EditText).Value = itemCode;
                            (form.Items.Item("54").Specific as SAPbouiCOM.EditText).Value = intSerial;
                            (form.Items.Item("1") as SAPbouiCOM.IItem).Click();
                        }
                        finally
                        {
                            form.Freeze(false);
                            SetBubbleEvent(false);
                        }
                    }
                }
                else if (itemEvent.ItemUID == "grdSelSer" && itemEvent.ColUID == "IntSerNum")
                {
                    // The grdSelSer branches read the pressed row from dtSelSer instead of
                    // dtSerials, but still take the item code from dtPickItms at the remembered
                    // line.
                    var formSel = itemEvent.CurrentForm;
                    var selectedRowInGrid = this._lastItemsSelectedRowids[itemEvent.FormUID];
                    var dtPrecentItemsInPack = formSel.DataSources.DataTables.Item("dtPickItms");
                    var dtSelItemsInPack = formSel.DataSources.DataTables.Item("dtSelSer");

                    var itemCode = Convert.ToString(dtPrecentItemsInPack.GetValue("ItemCode", selectedRowInGrid));
                    var intSerNum = Convert.ToString(dtSelItemsInPack.GetValue("IntSerNum", itemEvent.Row));


                    ConnectionHolder.Application.Menus.Item("12034").Activate();
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                    if (form.Type == 65051)
                    {
                        try
                        {
                            form.Freeze(true);
                            (form.Items.Item("4").Specific as SAPbouiCOM.EditText).Value = itemCode;
                            (form.Items.Item("54").Specific as SAPbouiCOM.EditText).Value = intSerNum;
                            (form.Items.Item("1") as SAPbouiCOM.IItem).Click();
                        }
                        finally
                        {
                            form.Freeze(false);
                            SetBubbleEvent(false);
                        }
                    }
                }
                else if (itemEvent.ItemUID == "grdSelSer" && itemEvent.ColUID == "ManSerial")
                {
                    var formSel = itemEvent.CurrentForm;
                    var selectedRowInGrid = this._lastItemsSelectedRowids[itemEvent.FormUID];
                    var dtPrecentItemsInPack = formSel.DataSources.DataTables.Item("dtPickItms");
                    var dtSelItemsInPack = formSel.DataSources.DataTables.Item("dtSelSer");

                    var itemCode = Convert.ToString(dtPrecentItemsInPack.GetValue("ItemCode", selectedRowInGrid));
                    // The manufacturer serial goes to item 53 of the opened form.
                    var manSerial = Convert.ToString(dtSelItemsInPack.GetValue("ManSerial", itemEvent.Row));


                    ConnectionHolder.Application.Menus.Item("12034").Activate();
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                    if (form.Type == 65051)
                    {
                        try
                        {
                            form.Freeze(true);
                            (form.Items.Item("4").Specific as SAPbouiCOM.EditText).Value = itemCode;
                            (form.Items.Item("53").Specific as SAPbouiCOM.EditText).Value = manSerial;
                            (form.Items.Item("1") as SAPbouiCOM.IItem).Click();
                        }
                        finally
                        {
                            form.Freeze(false);
                            SetBubbleEvent(false);
                        }
                    }
                }
                else if (itemEvent.ItemUID == "grdSelSer" && itemEvent.ColUID == "BatchId")
                {

                    var formSel = itemEvent.CurrentForm;
                    var selectedRowInGrid = this._lastItemsSelectedRowids[itemEvent.FormUID];
                    var dtPrecentItemsInPack = formSel.DataSources.DataTables.Item("dtPickItms");
                    var dtSelItemsInPack = formSel.DataSources.DataTables.Item("dtSelSer");

                    var itemCode = Convert.ToString(dtPrecentItemsInPack.GetValue("ItemCode", selectedRowInGrid));
                    var batchNumber = Convert.ToString(dtSelItemsInPack.GetValue("BatchId", itemEvent.Row));

                    // Works like the grdSerials batch branch but reads dtSelSer; item 55 receives
                    // the batch.
                    ConnectionHolder.Application.Menus.Item("12034").Activate();
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                    if (form.Type == 65051)
                    {

                        try
                        {
                            form.Freeze(true);
                            (form.Items.Item("4").Specific as SAPbouiCOM.EditText).Value = itemCode;
                            (form.Items.Item("55").Specific as SAPbouiCOM.EditText).Value = batchNumber;
                            (form.Items.Item("1") as SAPbouiCOM.IItem).Click();
                        }
                        finally
                        {
                            form.Freeze(false);
                            SetBubbleEvent(false);
                        }
                    }
                }
            } catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Shared by the ManSerial and SysNum links of grdSerials. A given serialType is read from
        /// that column of dtSerials; an empty one is resolved by trying ManSerial, then IntSerial,
        /// then BatchId. Example: an empty ManSerial and an IntSerial of A7 give serialType
        /// IntSerial and oTrans A7.
        /// </summary>
        private void OpenSerialNumberSapForm(PItemEvent itemEvent, string serialType)
        {
            var formSel = itemEvent.CurrentForm;
            var selectedRowInGrid = this._lastItemsSelectedRowids[itemEvent.FormUID];
            var dtPrecentItemsInPack = formSel.DataSources.DataTables.Item("dtPickItms");
            var dtSelItemsInPack = formSel.DataSources.DataTables.Item("dtSerials");
           
            var itemCode = Convert.ToString(dtPrecentItemsInPack.GetValue("ItemCode", selectedRowInGrid));
           
            var oTrans = "";
            
            if (string.IsNullOrEmpty(serialType))
            {
                oTrans = Convert.ToString(dtSelItemsInPack.GetValue("ManSerial", itemEvent.Row));
             
                if (!string.IsNullOrEmpty(oTrans))
                    serialType = "ManSerial";
                else
                {
                    oTrans = Convert.ToString(dtSelItemsInPack.GetValue("IntSerial", itemEvent.Row));
                   
                    if (!string.IsNullOrEmpty(oTrans))
                        serialType = "IntSerial";
                    else
                    {
                        oTrans = Convert.ToString(dtSelItemsInPack.GetValue("BatchId", itemEvent.Row));
                       
                        // If all three are empty, serialType stays empty and the opened form gets
                        // only the item code.
                        if (!string.IsNullOrEmpty(oTrans))
                            serialType = "BatchId";
                    }
                }
            }
            else
                oTrans = Convert.ToString(dtSelItemsInPack.GetValue(serialType, itemEvent.Row));
            ConnectionHolder.Application.Menus.Item("12034").Activate();
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            if (form.Type == 65051)
            {
                try
                {
                    form.Freeze(true);
                    (form.Items.Item("4").Specific as SAPbouiCOM.EditText).Value = itemCode;
                    // ManSerial maps to item 53, IntSerial to 54 and BatchId to 55. A type
                    // matching none of them fills no serial field.
                    if(serialType== "ManSerial")
                        (form.Items.Item("53").Specific as SAPbouiCOM.EditText).Value = oTrans;
                    if(serialType == "IntSerial")
                        (form.Items.Item("54").Specific as SAPbouiCOM.EditText).Value = oTrans;
                    if(serialType == "BatchId")
                        (form.Items.Item("55").Specific as SAPbouiCOM.EditText).Value = oTrans;
                    (form.Items.Item("1") as SAPbouiCOM.IItem).Click();
                }
                finally
                {
                    // As in the inline branches, the default link is cancelled only when the
                    // opened form had type 65051.
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
        }
    }
}
