/*
 * Adds a Copy To button combo, DORBEFEN_ManufacOrd pickers on the lines matrix and quality control
 * actions to the stock transfer form. On load, the form is patched from XML, two choose-from-lists
 * are bound to matrix columns, and the combo is placed beside an existing button; resizing keeps
 * that placement. A click on the combo reads the CardCode field and the saved transfer's DocEntry.
 * On a background task it then adds a draft purchase delivery or return, copies the transfer's
 * lines into it with warehouses remapped for drop ship, opens the draft form and removes the draft
 * record. Handlers act only on forms whose FormTypeEx equals FormType.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.SAP.StockTransfer;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP
{
    [EnableEvent("940")]
    class StockTransferEventHandler : ApplicationItemEvent
    {
        #region virtual methods

        /// <summary>
        /// Runs before the form is shown, so the added lists, column bindings and combo values
        /// exist before the user can interact with the form.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\StockTransfer\DORBEFEN_StockTransferForm.xml", "Stock Transfer");

            // Both lists point to the same object type with single selection, so a choice always
            // yields exactly one row. They differ only in the column they serve.
            ChooseFromListCreationParams docEntryCflParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
            docEntryCflParams.ObjectType = "DORBEFEN_ManufacOrd";
            docEntryCflParams.UniqueID = "MOR";
            docEntryCflParams.MultiSelection = false;
            itemEvent.CurrentForm.ChooseFromLists.Add(docEntryCflParams);
            ChooseFromListCreationParams docNumCflParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
            docNumCflParams.ObjectType = "DORBEFEN_ManufacOrd";
            docNumCflParams.UniqueID = "MORNum";
            docNumCflParams.MultiSelection = false;
            itemEvent.CurrentForm.ChooseFromLists.Add(docNumCflParams);

            Matrix linesMatrix = itemEvent.CurrentForm.Items.Item("23").Specific;
            Column docEntryColumn = linesMatrix.Columns.Item("U_DocEntry");
            // Both columns use the DocEntry alias, so searching from either column matches on the
            // order key. OnChooseFromListAfter then writes both DocEntry and DocNum.
            docEntryColumn.ChooseFromListUID = "MOR";
            docEntryColumn.ChooseFromListAlias = "DocEntry";
            Column docNumColumn = linesMatrix.Columns.Item("U_DocNum");
            docNumColumn.ChooseFromListUID = "MORNum";
            docNumColumn.ChooseFromListAlias = "DocEntry";

            ///COPY TO BTN
            Items items = itemEvent.CurrentForm.Items;
            Item btnOut = items.Item("1250000074");
            Item btnCopyTo = items.Item(CopyToBtnUID);
            btnCopyTo.Top = btnOut.Top;
            btnCopyTo.Width = 120;
            // The combo sits 5 pixels left of the reference button; for example, a reference Left
            // of 400 and a width of 120 give 400 - (5 + 120) = 275.
            btnCopyTo.Left = btnOut.Left - (5 + btnCopyTo.Width);
            btnCopyTo.Visible = true;
            btnCopyTo.DisplayDesc = true;
            ButtonCombo combo = (btnCopyTo.Specific as ButtonCombo);
            // The keys ToGoodsReceiptPO and ToGoodsReturn are what OnClickAfter compares against;
            // the shown texts are only translated captions.
            combo.ValidValues.Add("ToGoodsReceiptPO", Translation.GetTranslatedMessage("DORBEFEN_InvReg_Doc_Name_PurchaseDeliveryNotes"));
            combo.ValidValues.Add("ToGoodsReturn", Translation.GetTranslatedMessage("DORBEFEN_GoodsReturn"));
            combo.ExpandType = BoExpandType.et_DescriptionOnly;
            if (combo != null)
                combo.Caption = Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyTo");
        }

        /// <summary>
        /// Recomputes only the horizontal position, using the same 5-pixel gap formula as load,
        /// because the reference button can shift when the form is resized.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            int widthForm = itemEvent.CurrentForm.ClientWidth;
            Items items = itemEvent.CurrentForm.Items;
            Item btnOut = items.Item("1250000074");
            Item btnCopyTo = items.Item(CopyToBtnUID);
            btnCopyTo.Left = btnOut.Left - (5 + btnCopyTo.Width);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);

            // Nothing happens unless item 3 has a value and the combo has a selection. The
            // selection becomes 20 for ToGoodsReceiptPO and 21 for any other key, which
            // CreateDraft uses to choose the document kind.
            if (itemEvent.ItemUID == CopyToBtnUID)
            {
                var form = itemEvent.CurrentForm;
                var stockTransferDS = form.DataSources.DBDataSources.Item("OWTR");
                var CardCode = (form.Items.Item("3").Specific as EditText);

                if (CardCode != null && !string.IsNullOrEmpty(CardCode.Value))
                {
                    var combo = (form.Items.Item(CopyToBtnUID).Specific as ButtonCombo);
                    if (combo != null && combo.Selected != null && !string.IsNullOrEmpty(combo.Selected.Value))
                    {
                        var selectedCopyMethod = combo.Selected.Value;
                        var objTypeNum = 0;

                        if (selectedCopyMethod.Equals("ToGoodsReceiptPO", StringComparison.CurrentCultureIgnoreCase))
                            objTypeNum = 20;
                        else
                            objTypeNum = 21;

                        int invDocEntry = 0;
                        // DocEntry is read from row 0 of OWTR and trimmed before parsing, so "15 "
                        // becomes 15. An empty or non-numeric value, as on a transfer not yet
                        // saved, skips draft creation.
                        if (int.TryParse(stockTransferDS.GetValue("DocEntry", 0).TrimEnd(), out invDocEntry))
                            System.Threading.Tasks.Task.Run(() => CreateDraft(FormUID, CardCode.Value, objTypeNum, invDocEntry));
                    }
                }
            }
        }

        /// <summary>
        /// Adds an empty draft for the card code and reloads it by the key returned from Add. It
        /// then appends the transfer's lines and updates it, opens the draft form by that key, and
        /// finally removes the draft.
        /// </summary>
        void CreateDraft(string formUID, string cardCode, int objTypeNum, int stockEntry)
        {
            try
            {
                Documents draftDoc = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oDrafts);
                var qm = new QueryManager();

                // 20 makes the draft a purchase delivery note; every other value makes it a
                // purchase return.
                if (objTypeNum == 20)
                {
                    qm.CommandText = PickAndPackResourceManager.GetResurce("GetLastGoodsReceiptPODraft");
                    draftDoc.DocObjectCode = BoObjectTypes.oPurchaseDeliveryNotes;
                }
                else
                {
                    qm.CommandText = PickAndPackResourceManager.GetResurce("GetLastGoodsReturnDraft");
                    draftDoc.DocObjectCode = BoObjectTypes.oPurchaseReturns;
                }

                draftDoc.CardCode = cardCode;

                // The draft's key is read back from Add, so only the draft added here is loaded,
                // filled and removed.
                if (draftDoc.Add() == 0)
                {
                    var draftDocEntry = int.Parse(ConnectionHolder.Company.GetNewObjectKey());

                    draftDoc.GetByKey(draftDocEntry);

                    UpdateDraftLines(draftDoc, stockEntry);

                    if (draftDoc.Update() != 0)
                    {
                        // The error text is captured before Remove, so the message shown is the
                        // one from the failed Update.
                        var updateError = ConnectionHolder.Company.GetLastErrorDescription();
                        draftDoc.Remove();
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(updateError);
                        return;
                    }

                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "", draftDocEntry.ToString());
                    draftDoc.Remove();
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                // Any exception is shown on the status bar and also registered, so the user and
                // the log both receive it.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// For each row returned for the transfer, fills the draft's current line and calls
        /// Lines.Add. When invDocEntry is zero or negative, no query runs and no lines are added.
        /// </summary>
        void UpdateDraftLines(Documents draftDoc, int invDocEntry)
        {
            var qm = new QueryManager();

            if (invDocEntry > 0)
            {
                qm.CommandText = PickAndPackResourceManager.GetResurce("GetInvTransferLines");
                qm.AddParameter("InvTransferDocEntry", invDocEntry);

                using (var rs = qm.Execute(string.Empty))
                {
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        draftDoc.Lines.ItemCode = rs.Fields.Item("ItemCode").Value;
                        draftDoc.Lines.Quantity = rs.Fields.Item("Quantity").Value;
                        draftDoc.Lines.ShipDate = rs.Fields.Item("ShipDate").Value;
                        draftDoc.Lines.UoMEntry = rs.Fields.Item("UomEntry").Value;
                        draftDoc.Lines.Currency = rs.Fields.Item("Currency").Value;
                        // The warehouse goes through GetWhs, so with drop ship enabled a line may
                        // land in a different warehouse than on the transfer.
                        draftDoc.Lines.WarehouseCode = GetWhs((string)rs.Fields.Item("WhsCode").Value);

                        //UDF
                        draftDoc.Lines.UserFields.Fields.Item("U_DocEntry").Value = rs.Fields.Item("U_DocEntry").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_DocNum").Value = rs.Fields.Item("U_DocNum").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_ItemType").Value = rs.Fields.Item("U_ItemType").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_LineNum").Value = rs.Fields.Item("U_LineNum").Value;
                        //Pick and Pack
                        draftDoc.Lines.UserFields.Fields.Item("U_PickEntry").Value = rs.Fields.Item("DocEntry").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_PickLine").Value = rs.Fields.Item("LineNum").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_PickType").Value = "67";

                        draftDoc.Lines.Add();
                        rs.MoveNext();
                    }
                }
            }
        }

        string GetWhs(string whsCode)
        {
            try
            {
                var sDropShip = "U_EnDrpShip";
                var usedDropShip = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", sDropShip);
                string result = string.Empty;

                if (usedDropShip.Equals("Y", StringComparison.CurrentCultureIgnoreCase))
                {
                    var qManager = new QueryManager();
                    qManager.SimpleTableName = "OBPL";
                    qManager.SetSimpleResultFields(new string[] { "U_DropShipWHS" });
                    qManager.SetSimpleWhereFields(new string[] { "DflWhs" });
                    using (var rs = qManager.ExecuteSimpleParameters("", whsCode))
                    {
                        if (rs.RecordCount > 0)
                            result = rs.Fields.Item("U_DropShipWHS").Value;

                        if (string.IsNullOrEmpty(result))
                            result = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DflDropShip");
                    }
                    return !string.IsNullOrEmpty(result) ? result : whsCode;
                }

                return whsCode;
            }
            catch (Exception ex)
            {
                // Any failure in the lookups is registered and the original warehouse code is
                // returned, so the line is still built.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return whsCode;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var choseFromListUID = itemEvent.CFL_Event.ChooseFromListUID;

            // Only the two lists added on load are handled here, and only the first selected row
            // is used, which matches their single selection.
            if (choseFromListUID == "MOR" || choseFromListUID == "MORNum")
            {
                var dt = itemEvent.CFL_Event.SelectedObjects;
                if (dt != null && dt.Rows.Count > 0)
                {
                    var docEntry = dt.GetValue("DocEntry", 0);
                    var docNum = dt.GetValue("DocNum", 0);

                    var mtx = itemEvent.CurrentForm.Items.Item("23").Specific as Matrix;
                    // Both cells of the event's row are written without validation, so choosing
                    // from either column sets both DocEntry and DocNum.
                    mtx.SetCellWithoutValidation(itemEvent.Row, "U_DocEntry", docEntry.ToString());
                    mtx.SetCellWithoutValidation(itemEvent.Row, "U_DocNum", docNum.ToString());
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Acts only while a data selector form is registered and the event's form has this
            // handler's form type. Otherwise selections made for other forms are ignored.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == FormType)
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    // Creation receives the quality control data collected by the stock transfer
                    // context menu; opening needs only the selection itself.
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, StockTransferContextMenuInitializer.QualityControlData);
                }

                if (evargs.Type == "DORBEFEN_OpenQCT")
                {
                    QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }
        }

        #endregion virtual methods

        /// <summary>
        /// Filters every event to forms whose FormTypeEx equals FormType, so none of the handlers
        /// above run for other forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == FormType;
        }
    }
}
