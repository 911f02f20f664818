/*
 * Handles choose-from-list selections on the pick order form after the list closes, copying the
 * chosen values into the pick order and redrawing the form. Each event builds a pick order from
 * the form's current data. It then either sets one field on the clicked required-items line or
 * runs a creation action on the selected job or maintenance orders. Finally it loads the document
 * back into the form. Some copy-from modes only collect the selected document entries and pass
 * them to a selector. The picked-item case reads the row stored in
 * PickOrderForm.RequiredItemsRowNo, and the finally block resets that value to -1 after every
 * event.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MaterialTransfer;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.JobOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.Forms.Logistic;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Actions.CreatePickOrderForProductionIssue;
using CylaLia.ProcessForce.API.Actions.CreatePickOrderForMaintenanceIssue;
using CylaLia.ProcessForce.API.Documents.PickOrder.Assigner;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderEventHandler : ApplicationItemEvent
    {
        #region Methods
        /// <summary>
        /// Dispatches on the list's UID and does nothing when no objects are selected. Even then
        /// the finally block still unfreezes the form and clears the stored row number.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = ((SAPbouiCOM.ChooseFromListEvent)(itemEvent.CFL_Event));
            Form oForm = itemEvent.CurrentForm;
            try
            {

                // Freezing stops the form from redrawing while the document is reloaded into it.
                // Because the unfreeze sits in the finally block, an exception cannot leave the
                // form frozen.
                oForm.Freeze(true);
                if (oCFLEvento.SelectedObjects != null)
                {
                    // The document starts empty and is filled from the form, so it carries the
                    // user's unsaved edits. Writing it back with LoadToForm then keeps those edits
                    // alongside the new value. The cast assumes the factory returns a UIUDOBean.
                    IPickOrder oRL = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    (oRL as UIUDOBean).LoadFromForm(oForm);
                    // A list UID with no matching case falls through without changing the document
                    // or the form.
                    switch (oCFLEvento.ChooseFromListUID)
                    {
                        case "CFL_BP_Code":
                            {
                                // Only the first selected row (index 0) is read, so any further
                                // selected rows are ignored.
                                string sCardCode = (oCFLEvento.SelectedObjects.GetValue("CardCode", 0));

                                // The list reports a one-based matrix row, while SetCurrentLine
                                // takes a zero-based line. For example, choosing on matrix row 3
                                // edits line index 2.
                                oRL.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                                oRL.RequiredItems.U_BPCode = sCardCode;

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                // A document still in add mode stays in add mode. Any other mode
                                // is switched to update so the form treats the new value as a
                                // change to save.
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFLOcrCodeC1":
                            {
                                string sOcrCode = (oCFLEvento.SelectedObjects.GetValue("OcrCode", 0));

                                // Here the row comes from itemEvent rather than from the list
                                // event, with the same conversion from one-based row to zero-based
                                // line.
                                oRL.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                                oRL.RequiredItems.U_OcrCode = sOcrCode;

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        // The remaining dimension lists follow the same pattern as the first. Each
                        // one writes its own field: U_OcrCode2, U_OcrCode3 and so on.
                        case "CFLOcrCodeC2":
                            {
                                string sOcrCode2 = (oCFLEvento.SelectedObjects.GetValue("OcrCode", 0));

                                oRL.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                                oRL.RequiredItems.U_OcrCode2 = sOcrCode2;

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFLOcrCodeC3":
                            {
                                string sOcrCode3 = (oCFLEvento.SelectedObjects.GetValue("OcrCode", 0));

                                oRL.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                                oRL.RequiredItems.U_OcrCode3 = sOcrCode3;

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFLOcrCodeC4":
                            {
                                string sOcrCode4 = (oCFLEvento.SelectedObjects.GetValue("OcrCode", 0));

                                oRL.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                                oRL.RequiredItems.U_OcrCode4 = sOcrCode4;

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        // Dimension 5 writes to U_OcrCode5 on the clicked line.
                        case "CFLOcrCodeC5":
                            {
                                string sOcrCode5 = (oCFLEvento.SelectedObjects.GetValue("OcrCode", 0));

                                oRL.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                                oRL.RequiredItems.U_OcrCode5 = sOcrCode5;

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        // The source warehouse also drives the line's branch when branches are
                        // enabled.
                        case "CFL_Src_Whs_Code":
                            {
                                string sWhs_Code = (oCFLEvento.SelectedObjects.GetValue("WhsCode", 0));

                                oRL.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                                oRL.RequiredItems.U_SrcWhsCode = sWhs_Code;

                                // The branch name is looked up from the chosen warehouse and set
                                // through the concrete PickOrderRequiredItems type. When branches
                                // are disabled, the line's branch is left as it was.
                                if (ItemUtils.BrancheEnabled(string.Empty))
                                {
                                    (oRL.RequiredItems as PickOrderRequiredItems).Branch = ItemUtils.GetBranchName(string.Empty, sWhs_Code);
                                }

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        // Unlike the source warehouse, the destination warehouse sets only
                        // U_DstWhsCode and does not touch the branch.
                        case "CFL_Dst_Whs_Code":
                            {
                                string sWhs_Code = (oCFLEvento.SelectedObjects.GetValue("WhsCode", 0));

                                oRL.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                                oRL.RequiredItems.U_DstWhsCode = sWhs_Code;
                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFLProjectC":
                            {
                                string sPrj_Code = (oCFLEvento.SelectedObjects.GetValue("PrjCode", 0));

                                oRL.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                                oRL.RequiredItems.U_Project = sPrj_Code;

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        // This list writes to the same U_OcrCode field as CFLOcrCodeC1, so either
                        // list sets dimension 1.
                        case "CFL_Ocr_Code":
                            {
                                string sOcr_Code = (oCFLEvento.SelectedObjects.GetValue("OcrCode", 0));

                                oRL.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                                oRL.RequiredItems.U_OcrCode = sOcr_Code;

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        // Both account lists fall into one block and fill the same U_AccCode
                        // field.
                        case "CFL_Acc_Code":
                        case "CFL_Acc_Code2":
                            {
                                string sAcctCode = (oCFLEvento.SelectedObjects.GetValue("AcctCode", 0));

                                oRL.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                                oRL.RequiredItems.U_AccCode = sAcctCode;

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        // Assigns the chosen item as a picked item on the required line stored in
                        // PickOrderForm.RequiredItemsRowNo. The pick order is loaded by the form
                        // document's DocEntry instead of being taken from oRL, so this case does
                        // not use the form's unsaved edits.
                        case "CFL_Picked_Item_Code":
                            {
                                //open pick order
                                var po = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                                po.GetByKey(oRL.DocEntry.ToString());
                                //read data from DataSource
                                string pickedItcemCode = (oCFLEvento.SelectedObjects.GetValue("ItemCode", 0));
                                // A non-empty U_LicPlate value marks the picked item as a license
                                // plate.
                                string pickedItcemNumber = (oCFLEvento.SelectedObjects.GetValue("U_LicPlate", 0));
                                // The stored row is one-based like a matrix row, so one is
                                // subtracted. The finally block later resets it to -1, so this
                                // case relies on it being set before this event.
                                po.RequiredItems.SetCurrentLine(PickOrderForm.RequiredItemsRowNo - 1);
                                // The picked quantity is the line's full planned quantity, not an
                                // amount the user enters.
                                double quantity = po.RequiredItems.U_PlannedQty;
                                var isLicensePlate = !string.IsNullOrEmpty(pickedItcemNumber);
                                var pickOrderLineNum = po.RequiredItems.U_LineNum;
                                // The line's own item code is kept only for the error message,
                                // next to the picked item code.
                                var poRequiredItemCode = po.RequiredItems.U_ItemCode;
                                //set data
                                var picked = new PickedItem
                                {
                                    ItemCode = pickedItcemCode,
                                    IsLicensePlate = isLicensePlate,
                                    Quantity = quantity,
                                };
                                //validate data
                                if (PickedItemAssigner.ValidatePickedItem(string.Empty, po, pickOrderLineNum, picked))
                                {
                                    // AssignPickedItems takes lists of lines and picked items.
                                    // Here each list holds one entry: the line number and its
                                    // picked item.
                                    List<int> lines = new List<int> { pickOrderLineNum };
                                    List<PickedItem> pickedItems = new List<PickedItem> { picked };
                                    try
                                    {
                                        // If assignment throws, the error is shown with the
                                        // exception text in brackets. The form is still reloaded
                                        // from po afterwards.
                                        PickedItemAssigner.AssignPickedItems(po, lines, pickedItems, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText($"{string.Format(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_CannotAssignPickedItemError"), pickedItcemCode, poRequiredItemCode)} [{ex.Message}]", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                    }
                                    (po as UIUDOBean).LoadToForm(oForm);
                                }
                                else
                                {
                                    // When validation fails, only the message is shown and the
                                    // form is not reloaded, so it keeps its current data.
                                    ConnectionHolder.Application.StatusBar.SetText(string.Format(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_CannotAssignPickedItemError"), pickedItcemCode, poRequiredItemCode), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                }
                                break;
                            }
                        case "MORCFL":
                            {
                                // The CpyFrmTp user data source, trimmed, picks how the selected
                                // job orders are used. An unmatched value does nothing.
                                switch (oForm.DataSources.UserDataSources.Item("CpyFrmTp").Value.Trim())
                                {
                                    case "MORRW":
                                        {
                                            // Rework mode runs the same production issue action as
                                            // "MOR" but sets Rework to true before running it.
                                            ICreatePickOrderForProductionIssueInternal action = (ICreatePickOrderForProductionIssueInternal)UdoFactoryClass.CreateAction(string.Empty, ActionType.CreatePickOrderForProductionIssue);
                                            action.Return_type = OutputType.MatchDocEntry;
                                            // Unlike the single-field cases, every selected row is
                                            // read, so several job orders can feed one pick order.
                                            for (int index = 0; index < oCFLEvento.SelectedObjects.Rows.Count; index++)
                                                action.AddMORDocEntry(oCFLEvento.SelectedObjects.GetValue("DocEntry", index));
                                            action.Rework = true;
                                            // DoAction fills oRL through the ref parameter. The
                                            // user data sources and the series are then updated
                                            // from the filled document, and the document is
                                            // finally loaded into the form.
                                            action.DoAction(ref oRL);
                                            (oRL as API.Documents.PickOrder.PickOrder).FillAllUserDataSource(oForm);
                                            UpdateSeries(oRL, oForm);
                                            (oRL as UIUDOBean).LoadToForm(oForm);
                                            break;
                                        }
                                    case "MOR":
                                        {
                                            // Same action as rework mode, with Rework left unset.
                                            ICreatePickOrderForProductionIssueInternal action = (ICreatePickOrderForProductionIssueInternal)UdoFactoryClass.CreateAction(string.Empty, ActionType.CreatePickOrderForProductionIssue);
                                            action.Return_type = OutputType.MatchDocEntry;
                                            for (int index = 0; index < oCFLEvento.SelectedObjects.Rows.Count; index++)
                                                action.AddMORDocEntry(oCFLEvento.SelectedObjects.GetValue("DocEntry", index));
                                            action.DoAction(ref oRL);
                                            (oRL as API.Documents.PickOrder.PickOrder).FillAllUserDataSource(oForm);
                                            UpdateSeries(oRL, oForm);
                                            (oRL as UIUDOBean).LoadToForm(oForm);
                                            break;
                                        }
                                    // This mode does not change the document. It gathers the
                                    // selected job order entries and hands them with the event to
                                    // OpenItemsSelector, and the form is not reloaded here.
                                    case "MORItm":
                                        {
                                            List<int> jobOrderDocEntries = new List<int>();
                                            for (int index = 0; index < oCFLEvento.SelectedObjects.Rows.Count; index++)
                                            {
                                                jobOrderDocEntries.Add(oCFLEvento.SelectedObjects.GetValue("DocEntry", index));
                                            }
                                            OpenItemsSelector(jobOrderDocEntries, itemEvent);

                                            break;
                                        }
                                    // Same collection as the items mode, but the entries go to
                                    // OpenOperationsSelector.
                                    case "MOROpr":
                                        {
                                            List<int> jobOrderDocEntries = new List<int>();
                                            for (int index = 0; index < oCFLEvento.SelectedObjects.Rows.Count; index++)
                                            {
                                                jobOrderDocEntries.Add(oCFLEvento.SelectedObjects.GetValue("DocEntry", index));
                                            }
                                            OpenOperationsSelector(jobOrderDocEntries, itemEvent);
                                            break;
                                        }
                                }
                                break;
                            }
                        case "CFL_PMMO":
                            {
                                // Maintenance orders use the same CpyFrmTp switch. An unmatched
                                // value does nothing.
                                switch (oForm.DataSources.UserDataSources.Item("CpyFrmTp").Value.Trim())
                                {
                                    case "PMMO":
                                        {
                                            // Unlike the production action, no Return_type is set
                                            // before the maintenance action runs. Every selected
                                            // maintenance order is added, and the filled document
                                            // then goes through the same three steps as the "MOR"
                                            // case.
                                            ICreatePickOrderForMaintenanceIssue action = (ICreatePickOrderForMaintenanceIssue)UdoFactoryClass.CreateAction(string.Empty, ActionType.CreatePickOrderForMaintenanceIssue);
                                            for (int index = 0; index < oCFLEvento.SelectedObjects.Rows.Count; index++)
                                                action.AddMaintenanceOrderDocEntry(oCFLEvento.SelectedObjects.GetValue("DocEntry", index));
                                            action.DoAction(ref oRL);
                                            (oRL as API.Documents.PickOrder.PickOrder).FillAllUserDataSource(oForm);
                                            UpdateSeries(oRL, oForm);
                                            (oRL as UIUDOBean).LoadToForm(oForm);
                                            break;
                                        }
                                    // The materials mode only collects the selected maintenance
                                    // order entries for OpenMaterialsSelector and leaves the
                                    // document unchanged.
                                    case "PMMOMat":
                                        {
                                            List<int> maintenanceOrderDocEntries = new List<int>();
                                            for (int index = 0; index < oCFLEvento.SelectedObjects.Rows.Count; index++)
                                            {
                                                maintenanceOrderDocEntries.Add(oCFLEvento.SelectedObjects.GetValue("DocEntry", index));
                                            }
                                            OpenMaterialsSelector(maintenanceOrderDocEntries, itemEvent);
                                            break;
                                        }
                                }
                                break;
                            }
                        case "CFL_Rev_Code":
                            {
                                // The revision code is read from the selected object's U_Code
                                // column.
                                string revisionCode = (oCFLEvento.SelectedObjects.GetValue("U_Code", 0));

                                oRL.RequiredItems.SetCurrentLine(oCFLEvento.Row - 1);
                                oRL.RequiredItems.U_Revision = revisionCode;

                                (oRL as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the cases above, including one from DoAction or the factory,
                // is reported through ExceptionHandler. No partial result is loaded into the form
                // here.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Resetting to -1 on every path means a stale row from an earlier event is never
                // reused by the picked-item case.
                PickOrderForm.RequiredItemsRowNo = -1;
                oForm.Freeze(false);
            }
        }
        #endregion Methods
    }
}
