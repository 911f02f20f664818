/*
 * Applies the user's choice from a choose-from-list picker on the pick receipt form. It first
 * rebuilds a pick receipt object from the form. It then writes the picked value into that object,
 * usually into the required-items line the picker was opened from, and loads the object back into
 * the form. Which field receives the value depends on the picker's unique ID. For
 * manufacturing-order pickers, an action fills the document from the chosen orders; for open
 * operations, the choice is handed to OpenOperationsSelector. The form stays frozen for the whole
 * call, and most branches move a saved form into update mode so the change can be saved.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptEventHandler : ApplicationItemEvent
    {
        #region Events

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFLEvento;

            Form oForm;


            oCFLEvento = itemEvent.CFL_Event;
            oForm = itemEvent.CurrentForm;
            try
            {
                // Freezing stops the form redrawing on each LoadToForm; the finally block
                // unfreezes it on every exit, including the early returns and any exception.
                oForm.Freeze(true);
                // When the picker returns no selection, nothing is changed and only the freeze and
                // unfreeze happen.
                if (oCFLEvento.SelectedObjects != null)
                {
                    // A new document object is filled from the form's current contents, so each
                    // edit is applied on top of unsaved user input rather than on stored data.
                    IPickReceipt udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductionReceiptPickReceipt);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);


                    // Each branch matches one picker ID exactly; an ID that matches no branch
                    // leaves the form unchanged.
                    if (oCFLEvento.ChooseFromListUID == "CFL_BP_Code")
                    {
                        string strBPCode;

                        // Only the first selected row is used here, even if several were chosen.
                        strBPCode = oCFLEvento.SelectedObjects.GetValue("CardCode", 0);
                        udo.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                        udo.RequiredItems.U_BPCode = strBPCode;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        // A document still being added stays in add mode; any other mode becomes
                        // update mode so the new value is saved.
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFLOcrCodeC1")
                    {
                        // The five CFLOcrCodeC pickers differ only in which field receives the
                        // chosen OcrCode: U_OcrCode, U_OcrCode2, U_OcrCode3, U_OcrCode4 or
                        // U_OcrCode5.
                        string strDistributionRule;

                        strDistributionRule = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode = strDistributionRule;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFLOcrCodeC2")
                    {
                        string strDistributionRule;

                        strDistributionRule = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode2 = strDistributionRule;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFLOcrCodeC3")
                    {
                        string strDistributionRule;

                        strDistributionRule = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode3 = strDistributionRule;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFLOcrCodeC4")
                    {
                        string strDistributionRule;

                        strDistributionRule = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode4 = strDistributionRule;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFLOcrCodeC5")
                    {
                        string strDistributionRule;

                        strDistributionRule = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode5 = strDistributionRule;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFLProjectC")
                    {
                        string strDistributionRule;

                        // The chosen PrjCode is stored in the line's project field.
                        strDistributionRule = oCFLEvento.SelectedObjects.GetValue("PrjCode", 0);
                        udo.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                        udo.RequiredItems.U_Project = strDistributionRule;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_Item_Code_Multi")
                    {
                        // The first item selected is set on the current row; each further one
                        // gets a line of its own after it.
                        for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; ++i)
                        {
                            string strIsLicensePlate;

                            // Checking each selected row before it is written means that the first
                            // license-plate item stops the loop with an error. Items earlier in
                            // the selection have already been loaded into the form and stay there.
                            strIsLicensePlate = oCFLEvento.SelectedObjects.GetValue("U_LicPlate", i);
                            if (!String.IsNullOrEmpty(strIsLicensePlate) && strIsLicensePlate == "True")
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_ItemIsLicensePlateError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                return;
                            }
                            string strItemCode;


                            strItemCode = oCFLEvento.SelectedObjects.GetValue("ItemCode", i);
                            if (!String.IsNullOrEmpty(strItemCode))
                            {
                                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                                if (i > 0)
                                    udo.RequiredItems.AddRowAtPos(oCFLEvento.Row - 1 + i);
                                udo.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1 + i);
                                // Quantities are reset only when the item actually changes, so
                                // picking the same item again keeps the planned, receipted and
                                // picked quantities.
                                if (udo.RequiredItems.U_ItemCode != strItemCode)
                                {
                                    udo.RequiredItems.U_ItemCode = strItemCode;
                                    udo.RequiredItems.U_PlannedQty = 0;
                                    ((PickReceiptRequiredItems)udo.RequiredItems).U_ReceiptedQty = 0;
                                    udo.RequiredItems.U_PickedQty = 0;
                                }
                                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                        }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_Src_Whs_Code")
                    {
                        string strWhsCode;

                        strWhsCode = oCFLEvento.SelectedObjects.GetValue("WhsCode", 0);
                        udo.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                        udo.RequiredItems.U_SrcWhsCode = strWhsCode;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_Dst_Whs_Code")
                    {
                        string strWhsCode;

                        strWhsCode = oCFLEvento.SelectedObjects.GetValue("WhsCode", 0);
                        udo.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                        // The price is read before the destination warehouse is set because
                        // setting U_DstWhsCode can change U_Price, and the comparison below
                        // detects that change.
                        var price = udo.RequiredItems.U_Price;
                        udo.RequiredItems.U_DstWhsCode = strWhsCode;
                        if (price != udo.RequiredItems.U_Price)
                        {
                            // The user is asked whether to accept the new price. Any answer other
                            // than the first button (Yes) restores the price read before the
                            // warehouse changed.
                            if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_PickReceiptChangePriceQuestion")
                                                                            , 1
                                                                            , Translation.GetTranslatedMessage("Yes")
                                                                            , Translation.GetTranslatedMessage("No")) != 1) udo.RequiredItems.U_Price = price;
                        }
                        // When branches are enabled, the line's branch is taken from the chosen
                        // warehouse.
                        if (ItemUtils.BrancheEnabled(string.Empty))
                        {
                            (udo.RequiredItems as PickReceiptRequiredItems).Branch = ItemUtils.GetBranchName(string.Empty, strWhsCode);
                        }
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);

                        // Both indexes stay -1 if no column with that unique ID is found.
                        Int32 panelColIndex = -1;
                        Int32 whsColIndex = -1;
                        Matrix oMtx = oForm.Items.Item("preRqIMtx").Specific as Matrix;
                        // The columns are searched by unique ID instead of a fixed position, so
                        // reordering them does not break the lookup.
                        for (Int32 i = 0; i < oMtx.Columns.Count; i++)
                        {
                            if (oMtx.Columns.Item(i).UniqueID == "rqBinAlloc")
                                panelColIndex = i;
                            if (oMtx.Columns.Item(i).UniqueID == "rqIDWCCol")
                                whsColIndex = i;
                        }
                        // The bin-allocation cell on the picker's row gets the same background
                        // colour as that row's destination-warehouse cell. Here the row is the
                        // matrix row, so no 1 is subtracted.
                        oMtx.CommonSetting.SetCellBackColor(oCFLEvento.Row, panelColIndex, oMtx.CommonSetting.GetCellBackColor(oCFLEvento.Row, whsColIndex));

                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_Ocr_Code")
                    {
                        string strDistributionRule;

                        strDistributionRule = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0);

                        udo.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                        udo.RequiredItems.U_OcrCode = strDistributionRule;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_Acc_Code" || oCFLEvento.ChooseFromListUID == "CFL_Acc_Code2")
                    {
                        string strDistributionRule;

                        strDistributionRule = oCFLEvento.SelectedObjects.GetValue("AcctCode", 0);

                        udo.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                        udo.RequiredItems.U_AccCode = strDistributionRule;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    }
                    else if (oCFLEvento.ChooseFromListUID == "MORCFL" || oCFLEvento.ChooseFromListUID == "MORCFLBatchCreate")
                    {
                        string strSelectedSource;

                        // The value of the CpyFrmTp user data source decides which kinds of
                        // manufacturing-order sources the action copies from.
                        strSelectedSource = oForm.DataSources.UserDataSources.Item("CpyFrmTp").Value.Trim();
                        ICreatePickReceiptForProductionReceiptInternal action = UdoFactoryClass.CreateAction(string.Empty, ActionType.CreatePickReceiptForProductionReceipt);
                        switch (strSelectedSource)
                        {
                            case "MOR_ALL":
                                {
                                    // MOR_ALL combines all three receipt-type flags so that the
                                    // general receipt, BOM and route-stage sources are all copied.
                                    action.ReceiptType = PickOrderdReceiptType.SourceForGeneralReceipt | PickOrderdReceiptType.SourceForManufacturingOrderBOM | PickOrderdReceiptType.SourceForManufacturingOrderRouteStages;
                                    break;
                                }
                            case "MOR_CP":
                                {
                                    action.ReceiptType = PickOrderdReceiptType.SourceForManufacturingOrderBOM;
                                    break;
                                }
                            case "MOR_SC":
                                {
                                    action.ReceiptType = PickOrderdReceiptType.SourceForManufacturingOrderRouteStages;
                                    break;
                                }
                            case "MOR_FG":
                                {
                                    action.ReceiptType = PickOrderdReceiptType.SourceForGeneralReceipt;
                                    break;
                                }
                            // For open operations, the DocEntry of every selected row goes to
                            // OpenOperationsSelector. The method then returns without running the
                            // action or changing the form mode, and the finally block still
                            // unfreezes the form.
                            case "MOR_OPR":
                                List<int> openOperationsDocEntries = new List<int>();
                                for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; ++i)
                                {
                                    openOperationsDocEntries.Add(oCFLEvento.SelectedObjects.GetValue("DocEntry", i));
                                }
                                OpenOperationsSelector(openOperationsDocEntries, itemEvent);
                                return;
                            // An unrecognised source leaves ReceiptType at whatever value the
                            // action was created with.
                            default:
                                {
                                    break;
                                }
                        }


                        // Each selected manufacturing order is added by its DocEntry before the
                        // action runs, so one pick can pull lines from several orders.
                        for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; ++i)
                        {
                            action.AddManufacturingOrderDocEntry(oCFLEvento.SelectedObjects.GetValue("DocEntry", i));
                        }
                        // The document is passed by reference, so after this call udo may refer to
                        // a different object than the one built from the form.
                        action.DoAction(ref udo);
                        (udo as CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).FillAllUserDataSource(oForm);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        // Unlike the other branches, only a form in OK mode moves to update mode
                        // here; add mode and update mode are left as they are.
                        if (oForm.Mode == BoFormMode.fm_OK_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_Rev_Code")
                    {
                        string strRevisionCode;

                        // The chosen record's U_Code becomes the line's revision code.
                        strRevisionCode = oCFLEvento.SelectedObjects.GetValue("U_Code", 0);

                        udo.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                        udo.RequiredItems.U_RevisionCode = strRevisionCode;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
        }
        #endregion Events
    }
}
