/*
 * Handles the pick order form's choose-from-list results after the user picks. For most lists it
 * reads the whole form into a fresh pick order document, writes the chosen value into one field of
 * a required-items line, writes the document back to the form and marks the form as changed unless
 * it is being added. For the picked-item list it loads the saved document and assigns the picked
 * item to the row held in the static PickOrderForm.RequiredItemsRowNo. For "MORCFL" it builds the
 * pick order from the selected documents or opens an item or operation selector, as the form's
 * CpyFrmTp value directs. Every path ends by clearing that row number and unfreezing the form.
 */
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools.Context;
using SAPbouiCOM;
using System;
using CylaLia.Core.Connection;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder.MultiSelect.Item;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder.MultiSelect.Operation;
using CylaLia.ProcessForce.API.Actions.CreatePickOrderForProductionIssue;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Each list UID maps to exactly one branch; a UID not listed here falls through with the
        /// form unchanged.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            var oForm = itemEvent.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while LoadToForm rewrites it; the finally
                // block unfreezes it even when a step throws.
                oForm.Freeze(true);

                // When SelectedObjects is null nothing is written, but the finally block still
                // clears the row number and unfreezes.
                if (cflEvent.SelectedObjects != null)
                {
                    string choosenValue;
                    // The document is filled from the form's current state, so the later
                    // LoadToForm writes back every unsaved edit along with the single changed
                    // field.
                    var pickOrder = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder);
                    ((UIUDOBean)pickOrder).LoadFromForm(oForm);

                    if (cflEvent.ChooseFromListUID == "CFL_BP_Code")
                    {
                        // Only the first selected row (index 0) is read, even if the list returned
                        // several.
                        choosenValue = cflEvent.SelectedObjects.GetValue("CardCode", 0);
                        // Matrix rows count from 1 and document lines from 0, so row 3 selects
                        // line index 2.
                        pickOrder.RequiredItems.SetCurrentLine(cflEvent.Row - 1);
                        pickOrder.RequiredItems.U_BPCode = choosenValue;
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        // Outside add mode, switching to update mode makes the form treat the
                        // changed line as an unsaved edit; in add mode the mode is left alone so
                        // the new document is still added.
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFLOcrCodeC1")
                    {
                        choosenValue = cflEvent.SelectedObjects.GetValue("OcrCode", 0);
                        // The five cost-centre lists take the row from itemEvent.Row, while the
                        // other line lists use cflEvent.Row.
                        pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        pickOrder.RequiredItems.U_OcrCode = choosenValue;
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFLOcrCodeC2")
                    {
                        choosenValue = cflEvent.SelectedObjects.GetValue("OcrCode", 0);
                        pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        pickOrder.RequiredItems.U_OcrCode2 = choosenValue;
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFLOcrCodeC3")
                    {
                        choosenValue = cflEvent.SelectedObjects.GetValue("OcrCode", 0);
                        pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        pickOrder.RequiredItems.U_OcrCode3 = choosenValue;
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFLOcrCodeC4")
                    {
                        choosenValue = cflEvent.SelectedObjects.GetValue("OcrCode", 0);
                        pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        pickOrder.RequiredItems.U_OcrCode4 = choosenValue;
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFLOcrCodeC5")
                    {
                        choosenValue = cflEvent.SelectedObjects.GetValue("OcrCode", 0);
                        pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        pickOrder.RequiredItems.U_OcrCode5 = choosenValue;
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_Src_Whs_Code")
                    {
                        choosenValue = cflEvent.SelectedObjects.GetValue("WhsCode", 0);
                        pickOrder.RequiredItems.SetCurrentLine(cflEvent.Row - 1);
                        pickOrder.RequiredItems.U_SrcWhsCode = choosenValue;
                        // With branches enabled, the line's branch is looked up from the chosen
                        // source warehouse and set through the concrete PickOrderRequiredItems
                        // type; the destination warehouse branch does not do this.
                        if (ItemUtils.BrancheEnabled(string.Empty))
                        {
                            (pickOrder.RequiredItems as PickOrderRequiredItems).Branch = ItemUtils.GetBranchName(string.Empty, choosenValue);
                        }
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_Dst_Whs_Code")
                    {
                        choosenValue = cflEvent.SelectedObjects.GetValue("WhsCode", 0);
                        pickOrder.RequiredItems.SetCurrentLine(cflEvent.Row - 1);
                        pickOrder.RequiredItems.U_DstWhsCode = choosenValue;
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFLProjectC")
                    {
                        choosenValue = cflEvent.SelectedObjects.GetValue("PrjCode", 0);
                        pickOrder.RequiredItems.SetCurrentLine(cflEvent.Row - 1);
                        pickOrder.RequiredItems.U_Project = choosenValue;
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_Ocr_Code")
                    {
                        choosenValue = cflEvent.SelectedObjects.GetValue("OcrCode", 0);
                        pickOrder.RequiredItems.SetCurrentLine(cflEvent.Row - 1);
                        pickOrder.RequiredItems.U_OcrCode = choosenValue;
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_Acc_Code"||cflEvent.ChooseFromListUID == "CFL_Acc_Code2")
                    {

                        // Both account lists write the same U_AccCode field.
                        choosenValue = cflEvent.SelectedObjects.GetValue("AcctCode", 0);
                        pickOrder.RequiredItems.SetCurrentLine(cflEvent.Row - 1);
                        pickOrder.RequiredItems.U_AccCode = choosenValue;
                        ((UIUDOBean)pickOrder).LoadToForm(oForm);
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_Picked_Item_Code")
                    {
                        // This second document is loaded by the DocEntry read from the form, so
                        // the assignment works on the saved data; its LoadToForm later replaces
                        // the form with that saved state plus the assignment.
                        var pickOrderForAssignPickedItem = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder);
                        pickOrderForAssignPickedItem.GetByKey(pickOrder.DocEntry.ToString());

                        var pickedItemCode = (string)cflEvent.SelectedObjects.GetValue("ItemCode", 0);
                        // A non-empty U_LicPlate value marks the picked item as a license plate.
                        string licensePlateCode = cflEvent.SelectedObjects.GetValue("U_LicPlate", 0);

                        // The row comes from PickOrderForm.RequiredItemsRowNo instead of the
                        // event; the finally block resets it to -1 so a later selection cannot
                        // reuse a stale row.
                        pickOrderForAssignPickedItem.RequiredItems.SetCurrentLine(PickOrderForm.RequiredItemsRowNo - 1);
                        // The picked quantity is the line's whole planned quantity.
                        var requiredItemsPlannedQty = pickOrderForAssignPickedItem.RequiredItems.U_PlannedQty;
                        var isLicensePlate = !(string.IsNullOrEmpty(licensePlateCode));
                        var requiredItemsLineNumber = pickOrderForAssignPickedItem.RequiredItems.U_LineNum;
                        var requiredItemsItemcCode = pickOrderForAssignPickedItem.RequiredItems.U_ItemCode;
                        var pickedItem = new API.Documents.PickOrder.Assigner.PickedItem
                        {
                            ItemCode = pickedItemCode,
                            IsLicensePlate = isLicensePlate,
                            Quantity = requiredItemsPlannedQty
                        };

                        // If validation fails the form is left untouched and only the error naming
                        // both item codes is shown.
                        if (API.Documents.PickOrder.Assigner.PickedItemAssigner.ValidatePickedItem(string.Empty, pickOrderForAssignPickedItem, requiredItemsLineNumber, pickedItem))
                        {
                            // The line numbers and picked items are matched by position, so each
                            // list holds one entry here.
                            var pickedItemLines = new List<int>();
                            pickedItemLines.Add(requiredItemsLineNumber);

                            var pickedItems = new List<API.Documents.PickOrder.Assigner.PickedItem>();
                            pickedItems.Add(pickedItem);

                            try
                            {
                                CylaLia.ProcessForce.API.Documents.PickOrder.Assigner.PickedItemAssigner.AssignPickedItems(pickOrderForAssignPickedItem, pickedItemLines, pickedItems, true);
                            }
                            catch (Exception ex)
                            {
                                // On failure the exception message is appended in brackets, and
                                // the form is still reloaded from the document afterwards.
                                ConnectionHolder.Application.StatusBar.SetText(string.Format(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_CannotAssignPickedItemError")
                                           , pickedItemCode, requiredItemsItemcCode) + " [" + ex.Message + "]",
                                       BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            }
                            ((UIUDOBean)pickOrderForAssignPickedItem).LoadToForm(oForm);
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(string.Format(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_CannotAssignPickedItemError")
                                       , pickedItemCode, requiredItemsItemcCode),
                                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "MORCFL")
                    {
                        // CpyFrmTp decides how the selected documents are used; a value other than
                        // the four cases does nothing.
                        string CpyFrmType = oForm.DataSources.UserDataSources.Item("CpyFrmTp").Value.Trim();
                        ICreatePickOrderForProductionIssueInternal createPickOrderAction = UdoFactoryClass.CreateAction(string.Empty, ActionType.CreatePickOrderForProductionIssue);
                        switch (CpyFrmType)
                        {
                            // "MORRW" runs the same steps as "MOR" but sets Rework before the
                            // action runs.
                            case "MORRW":
                                createPickOrderAction.Return_type = OutputType.Object;
                                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    // Every selected row's DocEntry is added, so a multi-selection
                                    // builds one pick order from several documents.
                                    createPickOrderAction.AddMORDocEntry(cflEvent.SelectedObjects.GetValue("DocEntry", i));
                                }
                                createPickOrderAction.Rework = true;
                                // The action fills the document passed by ref; the user data
                                // sources and series are set from it before LoadToForm writes it
                                // to the form.
                                createPickOrderAction.DoAction(ref pickOrder);
                                ((UDOBean)(pickOrder as API.Documents.PickOrder.PickOrder)).FillAllUserDataSource(oForm);
                                UpdateSeries(pickOrder, oForm);
                                ((UIUDOBean)pickOrder).LoadToForm(oForm);
                                break;
                            case "MOR":
                                createPickOrderAction.Return_type = OutputType.Object;
                                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    createPickOrderAction.AddMORDocEntry(cflEvent.SelectedObjects.GetValue("DocEntry", i));
                                }
                                createPickOrderAction.DoAction(ref pickOrder);
                                ((UDOBean)(pickOrder as API.Documents.PickOrder.PickOrder)).FillAllUserDataSource(oForm);
                                UpdateSeries(pickOrder, oForm);
                                ((UIUDOBean)pickOrder).LoadToForm(oForm);
                                break;
                            case "MORItm":
                                {
                                    // "MORItm" builds nothing here; it collects the selected
                                    // DocEntries and hands them to the item selector together with
                                    // the event.
                                    var docEntries = new List<int>();
                                    for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                    {
                                        docEntries.Add(cflEvent.SelectedObjects.GetValue("DocEntry", i));
                                    }
                                    OpenItemsSelector(docEntries, itemEvent);
                                }
                                break;
                            case "MOROpr":
                                {
                                    // "MOROpr" does the same for the operation selector.
                                    var docEntries = new List<int>();
                                    for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                    {
                                        docEntries.Add(cflEvent.SelectedObjects.GetValue("DocEntry", i));
                                    }
                                    OpenOperationsSelector(docEntries, itemEvent);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the picked-item assignment ends here with just its message;
                // changes already loaded to the form stay.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Cleared on every exit, including early and failing ones, so the static row
                // number is only valid for the one selection that set it.
                PickOrderForm.RequiredItemsRowNo = -1;
                oForm.Freeze(false);
            }
        }
    }
}
