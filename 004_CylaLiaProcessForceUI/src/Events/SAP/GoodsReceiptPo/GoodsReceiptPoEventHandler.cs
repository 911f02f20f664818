/*
 * Adds an "from inventory transfer" button to the Goods Receipt PO form (type "143") that opens a
 * multi-select choose-from-list of object type "67", limited to the business partner in item "4".
 * When transfers are picked, a background task activates menu 5907 on the form and reads the
 * latest Goods Receipt PO draft through a query resource. It appends every line of the chosen
 * transfers to that draft, with back-references in user fields, updates the draft, closes the form
 * and opens the draft. Resizing keeps the button just left of item "10000330", and data-selector
 * events for quality control tests are passed to QualityControlTestTools.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.CapacityCalendarService;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.TabManager;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceiptPo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Resources;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.API.SAP;
using CylaLia.Core.Windows.Forms;
using CylaLia.ProcessForce.UI.Forms.SAP.BillOfOperations;
using CylaLia.ProcessForce.UI.StartupMenu;
using CylaLia.ProcessForce.API.Operations;
using CylaLia.ProcessForce.UI.Events.Custom.InventoryExpenseEvents;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.CostAccounting.API.Requests.Draft;
using CylaLia.ProcessForce.CostAccounting.API.Commands.Draft.History;
using CylaLia.ProcessForce.CostAccounting.API.DI;
using CylaLia.ProcessForce.CostAccounting.API.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceiptPo
{
    [EnableEvent("143")]
    [ExtreemeLog]
    internal partial class GoodsReceiptPoEventHandler : ApplicationItemEvent
    {
        #region CFL
        #region Set Old CFL
        /// <summary>
        /// Runs before the form loads: merges the XML layout into the form, then sets up the
        /// transfer button; any exception is rethrown to the caller.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The merged XML must contain the item InvTransferBtnUID, because
                // LoadFromInventoryTransferButton looks it up by that ID right after this call.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\GoodsReceiptPo\\DORBEFEN_GoodsReceiptPoForm.xml", "Goods Receipt PO");
                LoadFromInventoryTransferButton(itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Creates a multi-selection choose-from-list for object type "67" under
        /// InvTransferChooseFromListUID and binds it to the button. It places the button at the
        /// same Top as item "10000330" with width 120 and a translated caption. Errors are
        /// displayed rather than thrown, so the form load still continues.
        /// </summary>
        private void LoadFromInventoryTransferButton(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Freezing stops redraws while several item properties change; the finally block
            // unfreezes the form whatever happens.
            form.Freeze(true);
            var formItems = form.Items;
            var pfLinkBtn = formItems.Item("10000330");
            var invTransferBtnItem = formItems.Item(InvTransferBtnUID);
            var invTransferBtn = invTransferBtnItem.Specific as Button;
            invTransferBtnItem.Enabled = false;
            SAPbouiCOM.ChooseFromList invTransferCFL = null;
            try
            {
                invTransferCFL = CreateChooseFromList(itemEvent.CurrentForm, InvTransferChooseFromListUID, "67", true);
                invTransferBtnItem.Top = pfLinkBtn.Top;
                invTransferBtnItem.Width = 120;
                invTransferBtnItem.Visible = true;
                if (invTransferBtn != null)
                {
                    invTransferBtn.Caption = Translation
                        .GetTranslatedMessage("DORBEFEN_FromInventoryTransfer");
                }
                invTransferBtn.ChooseFromListUID = InvTransferChooseFromListUID;

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Releases only the COM wrappers obtained here; the form itself belongs to the
                // event and is left alone.
                Memory.ReleaseComObject(invTransferCFL, invTransferBtn, invTransferBtnItem, pfLinkBtn, formItems);
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Before the list opens, restricts it to documents whose CardCode equals the value in item
        /// "4". When that field is empty, no conditions are set here.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID == InvTransferChooseFromListUID)
                {
                    var cardCodeControl = itemEvent.CurrentForm.Items.Item("4").Specific as EditText;
                    if (cardCodeControl != null && !string.IsNullOrEmpty(cardCodeControl.Value))
                    {
                        var activDocumentsChooseFromList = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID);
                        // With a single value in the array, the OR condition reduces to CardCode
                        // equal to that value.
                        var cons = ChooseFromListConditionTools.AddOrConditions(new string[] { cardCodeControl.Value }, "CardCode");
                        activDocumentsChooseFromList.SetConditions(cons);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// After a selection, collects the DocEntry of every selected row and passes the list to a
        /// background task. Nothing happens if the list has no rows, if it is a different list, or
        /// if item "4" is empty.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent e = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
                if (e.SelectedObjects != null && e.SelectedObjects.Rows.Count > 0 && e.ChooseFromListUID == InvTransferChooseFromListUID)
                {
                    var cardCodeControl = itemEvent.CurrentForm.Items.Item("4").Specific as EditText;
                    string cardCode = cardCodeControl.Value;

                    if (!string.IsNullOrEmpty(cardCode))
                    {
                        List<int> invTransferDocEntrys = new List<int>();
                        for (int i = 0; i < e.SelectedObjects.Rows.Count; i++)
                            invTransferDocEntrys.Add((int)e.SelectedObjects.GetValue("DocEntry", i));
                        string _FormUID = FormUID;
                        // The draft work runs on another task, so this handler returns before the
                        // form is selected, duplicated and closed; the lambda uses the local
                        // copies of the entries, form UID and card code.
                        Task.Run(() => { CreateDraftFromCFL(invTransferDocEntrys, _FormUID, cardCode); });

                    }                    
                }
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Selects the form, activates menu 5907 on it, and then reads the last Goods Receipt PO
        /// draft, so it relies on that menu action having produced the draft. Transfer lines are
        /// appended to the draft and saved. The form is then closed and the draft is opened. Any
        /// failure is shown on the status bar and logged, and the form is left open.
        /// </summary>
        private void CreateDraftFromCFL(List<int> docEntrys, string FormUID, string cardCode)
        {
            try
            {
                // Waits 100 ms before driving the UI from this task.
                Thread.Sleep(100);
                ConnectionHolder.Application.Forms.Item(FormUID).Select();
                ConnectionHolder.Application.ActivateMenuItem("5907");
                QueryManager invTransferQM = new QueryManager();
                invTransferQM.CommandText = PickAndPackResourceManager.GetResurce("GetLastGoodsReceiptPODraft");
                int draftDocEntry = 0;
                using (var invtRs = invTransferQM.Execute(string.Empty))
                {
                    draftDocEntry = invtRs.Fields.Item("DocEntry").Value;
                }
                // A DocEntry of zero means the query gave no usable draft; in that case nothing is
                // changed and no error is reported.
                if (draftDocEntry > 0)
                {
                    Documents doc = (Documents)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oDrafts);
                    try
                    {
                        doc.GetByKey(draftDocEntry);
                        UpdateDraftLines(doc, docEntrys);
                        // A non-zero return from Update becomes an exception carrying the DI API
                        // error text. The catch below reports it, and the form is not closed.
                        if (doc.Update() != 0)
                            throw new Exception(ConnectionHolder.Company.GetLastErrorDescription());
                        // The form is marked as being in OK mode before Close is called.
                        ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_OK_MODE;
                        ConnectionHolder.Application.Forms.Item(FormUID).Close();
                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "", draftDocEntry.ToString());
                        doc.Remove();
                    }
                    finally
                    {
                        // The draft object is released in finally, so a failure in GetByKey or
                        // Update still frees it.
                        Memory.ReleaseComObject(doc);
                    }
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Appends one draft line for each row of each transfer. It first moves to the last
        /// existing line: if that line has an ItemCode, it adds a new line so nothing is
        /// overwritten; if not, it reuses the empty line. Each row is written and then followed by
        /// Add. For example, a draft with 2 filled lines and one transfer of 3 rows ends with 5
        /// filled lines plus a trailing new line.
        /// </summary>
        private void UpdateDraftLines(SAPbobsCOM.Documents draftDoc, List<int> docEntrys)
        {
            QueryManager qm = new QueryManager();
            draftDoc.Lines.SetCurrentLine(draftDoc.Lines.Count - 1);
            if (!string.IsNullOrEmpty(draftDoc.Lines.ItemCode))
            {
                draftDoc.Lines.Add();
            }
            foreach (int docEntry in docEntrys)
            {
                // Entries of zero or less are skipped.
                if (docEntry > 0)
                {
                    qm.CommandText = PickAndPackResourceManager.GetResurce("GetInvTransferLines");
                    // Parameters are cleared for each transfer so the previous DocEntry does not
                    // carry over into the next query.
                    qm.ClearParameters();
                    qm.AddParameter("InvTransferDocEntry", docEntry);
                    using (var rs = qm.Execute(string.Empty))
                    {
                        for (int j = 0; j < rs.RecordCount; j++)
                        {
                            draftDoc.Lines.ItemCode = rs.Fields.Item("ItemCode").Value;
                            draftDoc.Lines.Quantity = rs.Fields.Item("Quantity").Value;
                            draftDoc.Lines.ShipDate = rs.Fields.Item("ShipDate").Value;
                            draftDoc.Lines.UoMEntry = rs.Fields.Item("UomEntry").Value;
                            draftDoc.Lines.Currency = rs.Fields.Item("Currency").Value;
                            // The transfer warehouse may be replaced by a drop-ship warehouse; see
                            // GetWhs.
                            draftDoc.Lines.WarehouseCode = GetWhs((string)rs.Fields.Item("WhsCode").Value);
                            draftDoc.Lines.UserFields.Fields.Item("U_DocEntry").Value = rs.Fields.Item("U_DocEntry").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_DocNum").Value = rs.Fields.Item("U_DocNum").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_ItemType").Value = rs.Fields.Item("U_ItemType").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_LineNum").Value = rs.Fields.Item("U_LineNum").Value;
                            // U_PickEntry, U_PickLine and U_PickType record the source transfer
                            // entry, its line and object type "67" on each draft line.
                            draftDoc.Lines.UserFields.Fields.Item("U_PickEntry").Value = rs.Fields.Item("DocEntry").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_PickLine").Value = rs.Fields.Item("LineNum").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_PickType").Value = "67";
                            draftDoc.Lines.Add();
                            // The loop is bounded by RecordCount and moves the recordset forward
                            // by hand after each row.
                            rs.MoveNext();
                        }
                    }
                }
            }
        }
        private string GetWhs(string whsCode)
        {
            try
            {
                string whs = string.Empty;
                string dropShip = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_EnDrpShip");
                if (dropShip.Equals("Y", StringComparison.CurrentCultureIgnoreCase))
                {
                    QueryManager query = new QueryManager();
                    query.SimpleTableName = "OBPL";
                    query.SetSimpleResultFields("U_DropShipWHS");
                    query.SetSimpleWhereFields("DflWhs");
                    using (var rec = query.ExecuteSimpleParameters(string.Empty, whsCode))
                    {
                        if (rec.RecordCount > 0)
                            whs = (string)rec.Fields.Item("U_DropShipWHS").Value;
                        if (string.IsNullOrEmpty(whs))
                            whs = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DflDropShip");

                    }
                    return !string.IsNullOrEmpty(whs) ? whs : whsCode;
                }
                else
                {
                    return whsCode;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return whsCode;
            }
        }
        /// <summary>
        /// Sizes the button from item "10000330": it takes the same height and 1.5 times the width,
        /// and its Left is set so a 5-pixel gap separates the two. For example, a width of 80 at
        /// Left 400 gives a width of 120 at Left 275.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                form.Freeze(true);
                var y = form.ClientWidth;
                var formItems = form.Items;
                var pfLinkBtn = formItems.Item("10000330");
                var invTransferBtnItem = formItems.Item(InvTransferBtnUID);
                try
                {
                    invTransferBtnItem.Height = pfLinkBtn.Height;
                    invTransferBtnItem.Width = (int)(pfLinkBtn.Width * 1.5f);
                    invTransferBtnItem.Left = pfLinkBtn.Left - (5 + invTransferBtnItem.Width);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(pfLinkBtn, invTransferBtnItem, formItems);
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #endregion
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Acts only when DataSelectorHolder.FormUid is set and the form with this FormUID is type
        /// "143". Type "DORBEFEN_CreateQCT" creates a QC test or pool using
        /// GoodsReceiptPoForm.QualityControlData, and "DORBEFEN_OpenQCT" opens one.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "143")
                {
                    if (evargs.Type == "DORBEFEN_CreateQCT")
                    {
                        QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, Forms.SAP.GoodsReceiptPo.GoodsReceiptPoForm.QualityControlData);
                    }
                    if (evargs.Type == "DORBEFEN_OpenQCT")
                    {
                        QualityControlTestTools.OpenQCTestOrPool(evargs);

                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Limits every handler in this class to forms of type "143".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "143";
        }
        /// <summary>
        /// Builds creation parameters, adds a choose-from-list to the form's collection and returns
        /// the new list. The parameter and collection wrappers are released in finally, after Add
        /// has already returned its result.
        /// </summary>
        private SAPbouiCOM.ChooseFromList CreateChooseFromList(SAPbouiCOM.Form form, string uniqueId, string objectType, bool multiselectionMode)
        {
            ChooseFromListCreationParams cfl_params = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_ChooseFromListCreationParams) as ChooseFromListCreationParams;
            SAPbouiCOM.ChooseFromListCollection createdChooseFromLists = (form).ChooseFromLists;
            try
            {
                cfl_params.UniqueID = uniqueId;
                cfl_params.ObjectType = objectType;
                cfl_params.MultiSelection = multiselectionMode;
                return createdChooseFromLists.Add(cfl_params);
            }
            finally
            {
                Memory.ReleaseComObject(createdChooseFromLists, cfl_params);
            }
        }
        
    }
}
