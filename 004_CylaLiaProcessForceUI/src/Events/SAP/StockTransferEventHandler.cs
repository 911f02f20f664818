/*
 * Extends the stock transfer screen: at load it applies a form update file, adds two
 * manufacturing-order choose-from-lists to the lines matrix, and places a copy-to button combo
 * beside an existing button. Clicking that combo with a target chosen builds, on a background
 * task, a purchase delivery note or purchase return draft from the saved transfer's lines, then
 * opens it. Choose-from-list picks write both the entry and the number of the chosen manufacturing
 * order into the clicked row, data-selector events create or open quality control tests, and
 * closing the form deletes temporary drafts. Each handler catches its own exceptions, shows the
 * message on the status bar and registers the error rather than rethrowing it.
 */
using System;
using System.Threading.Tasks;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.SAP.StockTransfer;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP
{
    using Connection = CylaLia.Core.Connection;
    using Exceptions = CylaLia.Core.Exceptions;
    using Translations = CylaLia.Core.Translations;

    [EnableEvent(FormID: "940")]
    partial class StockTransferEventHandler : ApplicationItemEvent
    {
        // The copy-to button combo that the screen's update file (DORBEFEN_StockTransferForm.xml) adds;
        // a judgement: no file names its UID, so the update file and this name are written together.
        private const string CopyToBtnUID = "btnCopyTo";


        /// <summary>
        /// Runs before the form is shown, so the update file's items, the choose-from-lists and the
        /// combo values exist once the user sees it; the list UIDs MOR and MORNum set here are the
        /// ones OnChooseFromListAfter switches on.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Applies the update file first, because the copy-to button looked up below is one
                // of the items it adds.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\StockTransfer\DORBEFEN_StockTransferForm.xml", "Stock Transfer");
                // Both lists open the same object type; they differ only in the column they are
                // bound to and the field they return.
                ChooseFromListCreationParams cfl = Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
                cfl.ObjectType = "DORBEFEN_ManufacOrd";
                cfl.UniqueID = "MOR";
                cfl.MultiSelection = false;
                itemEvent.CurrentForm.ChooseFromLists.Add(cfl);

                ChooseFromListCreationParams cflMORNum = Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
                cflMORNum.ObjectType = "DORBEFEN_ManufacOrd";
                cflMORNum.UniqueID = "MORNum";
                cflMORNum.MultiSelection = false;
                itemEvent.CurrentForm.ChooseFromLists.Add(cflMORNum);

                // Item 23 is the lines matrix; each of its two manufacturing-order columns gets
                // its own list, and the alias names the field of the chosen record that the list
                // returns for that column.
                var matrix = (SAPbouiCOM.Matrix)itemEvent.CurrentForm.Items.Item("23").Specific;
                var MORDocEntryColumn = matrix.Columns.Item("U_DocEntry");
                MORDocEntryColumn.ChooseFromListUID = "MOR";
                MORDocEntryColumn.ChooseFromListAlias = "DocEntry";
                var MORDocNumColumn = matrix.Columns.Item("U_DocNum");
                MORDocNumColumn.ChooseFromListUID = "MORNum";
                MORDocNumColumn.ChooseFromListAlias = "DocNum";

                var formItems = itemEvent.CurrentForm.Items;

                var printToSerialsButton = formItems.Item("1250000074");
                var copyToButton = formItems.Item(CopyToBtnUID);
                // Puts the combo on the same row as item 1250000074 and to its left with a gap of
                // 5: with that button's Left at 400 and the width of 120, the combo's Left becomes
                // 400 - 125 = 275.
                copyToButton.Top = printToSerialsButton.Top;
                copyToButton.Width = 120;
                copyToButton.Left = printToSerialsButton.Left - (5 + copyToButton.Width);
                copyToButton.Visible = true;
                copyToButton.DisplayDesc = true;
                var copyToButtonCombo = copyToButton.Specific as ButtonCombo;
                // The stored values ToGoodsReceiptPO and ToGoodsReturn are what OnClickAfter
                // compares against; with the description-only expand type the user sees only the
                // translated texts.
                copyToButtonCombo.ValidValues.Add("ToGoodsReceiptPO", Translations.Translation.GetTranslatedMessage("DORBEFEN_InvReg_Doc_Name_PurchaseDeliveryNotes"));
                copyToButtonCombo.ValidValues.Add("ToGoodsReturn", Translations.Translation.GetTranslatedMessage("DORBEFEN_GoodsReturn"));
                copyToButtonCombo.ExpandType = BoExpandType.et_DescriptionOnly;

                if (copyToButtonCombo != null)
                {
                    copyToButtonCombo.Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyTo");
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage($"{exc.Message}");
                Exceptions.ExceptionHandler.RegisterError($"{exc.Message}", true, exc);
            }
        }

        /// <summary>
        /// Only Left is recomputed on resize, keeping the combo 5 units left of item 1250000074
        /// with the width set at load; Top and Width keep their load-time values.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var formItems = itemEvent.CurrentForm.Items;
                var printToSerialsButton = formItems.Item("1250000074");
                var copyToButton = formItems.Item(CopyToBtnUID);
                copyToButton.Left = printToSerialsButton.Left - (5 + copyToButton.Width);
            }
           
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage($"{exc.Message}");
                Exceptions.ExceptionHandler.RegisterError($"{exc.Message}", true, exc);
            }
        }

        /// <summary>
        /// Acts only on clicks of the copy-to combo, and only when field 3 holds a value, a combo
        /// entry is selected and the OWTR DocEntry parses as an integer; otherwise nothing happens.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnClickAfter(FormUID, ref itemEvent);
                if (itemEvent.ItemUID == CopyToBtnUID)
                {
                    var form = itemEvent.CurrentForm;
                    var ds = form.DataSources.DBDataSources.Item("OWTR");
                    var cardCodeControll = form.Items.Item("3").Specific as EditText;
                    if (cardCodeControll != null && !string.IsNullOrEmpty(cardCodeControll.Value))
                    {
                        var combo = form.Items.Item(CopyToBtnUID).Specific as ButtonCombo;
                        if (combo != null && combo.Selected != null && !string.IsNullOrEmpty(combo.Selected.Value))
                        {
                            var val = combo.Selected.Value;
                            var objTypeNum = 0;
                            // ToGoodsReceiptPO, compared case-insensitively, chooses a purchase
                            // delivery note; any other selected value chooses a purchase return.
                            if (val.Equals("ToGoodsReceiptPO", StringComparison.CurrentCultureIgnoreCase))
                                objTypeNum = (int)SAPbobsCOM.BoObjectTypes.oPurchaseDeliveryNotes;
                            else
                                objTypeNum = (int)SAPbobsCOM.BoObjectTypes.oPurchaseReturns;
                            var invDocEntry = 0;
                            // DocEntry is read from the first row of the header data source with
                            // trailing spaces trimmed; an empty or non-numeric value skips draft
                            // creation.
                            if (int.TryParse(ds.GetValue("DocEntry", 0).TrimEnd(), out invDocEntry))
                            {
                                // CreateDraft runs on a thread-pool task and the click handler
                                // returns at once, so exceptions inside it reach CreateDraft's own
                                // catch, not the one below.
                                Task.Run(() => { CreateDraft(FormUID, cardCodeControll.Value, objTypeNum, invDocEntry); });    
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage($"{exc.Message}");
                Exceptions.ExceptionHandler.RegisterError($"{exc.Message}", true, exc);
            }
        }

        /// <summary>
        /// Adds a draft holding only the card code and target object code, reloads it by its new
        /// key, fills its lines from the transfer named by stockEntry, and updates it. If the
        /// update fails, the draft is removed and the company's error text is shown; if Add returns
        /// non-zero, nothing further happens and no message appears.
        /// </summary>
        private void CreateDraft(string formUID, string cardCode, int objTypeNum, int stockEntry)
        {
            try
            {
                var draftDoc = (SAPbobsCOM.Documents)Connection.ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oDrafts);
                var qm = new QueryManager();
                if (objTypeNum == (int)SAPbobsCOM.BoObjectTypes.oPurchaseDeliveryNotes)
                {
                    qm.CommandText = PickAndPackResourceManager.GetResurce(nameof(PickAndPackResourceManager.GetLastGoodsReceiptPODraft));
                    draftDoc.DocObjectCode = SAPbobsCOM.BoObjectTypes.oPurchaseDeliveryNotes;
                }
                else
                {
                    qm.CommandText = PickAndPackResourceManager.GetResurce(nameof(PickAndPackResourceManager.GetLastGoodsReturnDraft));
                    draftDoc.DocObjectCode = SAPbobsCOM.BoObjectTypes.oPurchaseReturns;
                }

                draftDoc.CardCode = cardCode;
                if (draftDoc.Add() == 0)
                {
                    // The new draft's key is taken from the company right after Add.
                    var draftDocEntry = 0;
                    draftDocEntry = int.Parse(Connection.ConnectionHolder.Company.GetNewObjectKey());
                    // Reloads the draft by its new key so that the line edits and Update below act
                    // on the stored record.
                    draftDoc.GetByKey(draftDocEntry);
                    UpdateDraftLines(draftDoc, stockEntry);
                    if (draftDoc.Update() != 0)
                    {
                        var error = Connection.ConnectionHolder.Company.GetLastErrorDescription();
                        draftDoc.Remove();
                        StatusBarTools.DisplayErrorMessage(error);
                        return;
                    }
                    // Opens the saved draft in the Drafts form by its key.
                    Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "",
                        draftDocEntry.ToString());
                    draftDoc.Remove();
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage($"{exc.Message}");
                Exceptions.ExceptionHandler.RegisterError($"{exc.Message}", true, exc);
            }
        }

        /// <summary>
        /// Appends one draft line per row the GetInvTransferLines resource returns for the given
        /// transfer; a key of zero or less adds nothing. For three rows the loop fills and adds
        /// lines at i = 0, 1 and 2, advancing the recordset after each.
        /// </summary>
        private void UpdateDraftLines(SAPbobsCOM.Documents draftDoc, int invDocEntry)
        {
            var qm = new QueryManager();
            if (invDocEntry > 0)
            {
                qm.CommandText = PickAndPackResourceManager.GetResurce(nameof(PickAndPackResourceManager.GetInvTransferLines));
                qm.AddParameter("InvTransferDocEntry", invDocEntry);
                using (var rst = qm.Execute())
                {
                    for (var i = 0; i < rst.RecordCount; i++)
                    {
                        // Each field is set on the current line before Lines.Add, and MoveNext
                        // must follow so the next pass reads the next row; without it every line
                        // would copy the first row.
                        draftDoc.Lines.ItemCode = rst.Fields.Item("ItemCode").Value;
                        draftDoc.Lines.Quantity = rst.Fields.Item("Quantity").Value;
                        draftDoc.Lines.ShipDate = rst.Fields.Item("ShipDate").Value;
                        draftDoc.Lines.UoMEntry = rst.Fields.Item("UomEntry").Value;
                        draftDoc.Lines.Currency = rst.Fields.Item("Currency").Value;
                        // The row's warehouse may be replaced by a drop-ship warehouse in GetWhs.
                        draftDoc.Lines.WarehouseCode = GetWhs(rst.Fields.Item("WhsCode").Value);
                        draftDoc.Lines.UserFields.Fields.Item("U_DocEntry").Value = rst.Fields.Item("U_DocEntry").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_DocNum").Value = rst.Fields.Item("U_DocNum").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_ItemType").Value = rst.Fields.Item("U_ItemType").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_LineNum").Value = rst.Fields.Item("U_LineNum").Value;
                        // U_PickEntry and U_PickLine record the source row's DocEntry and LineNum,
                        // and U_PickType is set to the fixed value 67 on every line.
                        draftDoc.Lines.UserFields.Fields.Item("U_PickEntry").Value = rst.Fields.Item("DocEntry").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_PickLine").Value = rst.Fields.Item("LineNum").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_PickType").Value = "67";
                        draftDoc.Lines.Add();
                        rst.MoveNext();
                    }
                }
            }
        }

        private string GetWhs(string whsCode)
        {
            try
            {
                var returnWhs = string.Empty;
                var enDrpShip = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_EnDrpShip");
                if (enDrpShip.Equals("Y", StringComparison.CurrentCultureIgnoreCase))
                {
                    var qm = new QueryManager();
                    qm.SimpleTableName = "OBPL";
                    qm.SetSimpleResultFields(new string[] {"U_DropShipWHS"});
                    qm.SetSimpleWhereFields(new string[] {"DflWhs"});
                    using (var rst = qm.ExecuteSimpleParameters(string.Empty, whsCode))
                    {
                        // Only the first matching row is read; no row, or an empty value, falls
                        // through to the configured default.
                        if (rst.RecordCount > 0)
                        {
                            returnWhs = rst.Fields.Item("U_DropShipWHS").Value;
                        }

                        if (string.IsNullOrEmpty(returnWhs))
                        {
                            returnWhs = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DflDropShip");
                        }
                    }

                    // If both the branch value and the configured default are empty, the original
                    // warehouse is kept.
                    return !string.IsNullOrEmpty(returnWhs) ? returnWhs : whsCode;
                }
                return whsCode;
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError($"{e.Message}", true, e);
                return whsCode;
            }
        }

        /// <summary>
        /// Both lists are handled alike: the first selected record's DocEntry and DocNum are
        /// written into the clicked matrix row, so picking from either column fills both columns.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                switch (itemEvent.CFL_Event.ChooseFromListUID)
                {
                    case "MOR":
                    case "MORNum":
                        var data = itemEvent.CFL_Event.SelectedObjects;
                        // A null or empty selection leaves the row unchanged.
                        if (data != null && data.Rows.Count > 0)
                        {
                            var docEntryValue = data.GetValue("DocEntry", 0);
                            var docNumValue = data.GetValue("DocNum", 0);
                            var matrix = itemEvent.CurrentForm.Items.Item("23").Specific as Matrix;
                            matrix.SetCellWithoutValidation(itemEvent.Row, "U_DocEntry", docEntryValue.ToString());
                            matrix.SetCellWithoutValidation(itemEvent.Row, "U_DocNum", docNumValue.ToString());
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage($"{exc.Message}");
                Exceptions.ExceptionHandler.RegisterError($"{exc.Message}", true, exc);
            }
        }

        /// <summary>
        /// Reacts only when DataSelectorHolder records a data selector form and the event's form is
        /// of this handler's type; the event type then decides whether a quality control test is
        /// created or opened.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
                    Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == FormType)
                {
                    if (evargs.Type == "DORBEFEN_CreateQCT")
                    {
                        // Creation also passes the QualityControlData held by
                        // StockTransferContextMenuInitializer; opening needs only the event
                        // arguments.
                        QualityControlTestTools.CreateQCTestOrPool(evargs,FormUID,
                            StockTransferContextMenuInitializer.QualityControlData);
                    }
                    if (evargs.Type == "DORBEFEN_OpenQCT")
                    {
                        QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage($"{exc.Message}");
                Exceptions.ExceptionHandler.RegisterError($"{exc.Message}", true, exc);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Temporary drafts are deleted before the base close handling runs.
                ManufacturingOrderContextMenuEventHandler.DeleteTemporaryDrafts(false);                
                base.OnFormCloseAfter(FormUID, ref itemEvent);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage($"{exc.Message}");
                Exceptions.ExceptionHandler.RegisterError($"{exc.Message}", true, exc);
            }
        }
        /// <summary>
        /// Routes events to this handler only for forms whose FormTypeEx equals FormType; if
        /// reading it throws, the error is reported and false is returned.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == FormType;
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage(exception.Message);
                Exceptions.ExceptionHandler.RegisterError($"{exception.Message}", true, exception);
            }

            return false;
        }
    }
}
