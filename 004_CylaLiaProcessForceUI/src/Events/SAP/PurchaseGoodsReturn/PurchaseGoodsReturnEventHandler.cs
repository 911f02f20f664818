/*
 * Extends the SAP Business One form of type "182" in two ways: complaint references on matrix "38"
 * lines, and a button that builds a draft from inventory transfers. Before load, it applies an XML
 * layout and wires the button to a multi-select choose-from-list. After load, it binds the
 * complaint choose-from-list to the U_CmplDocEntry column. Choose-from-list events filter the
 * lists by business partner. Their results either fill or clear the complaint cells on a line, or
 * start a background task. That task triggers menu item 5907, loads the newest draft found by a
 * query, appends the chosen transfers' lines to it, then closes the form and opens the draft.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbobsCOM;
using SAPbouiCOM;
using ChooseFromList = SAPbouiCOM.ChooseFromList;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Identifier;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.PurchaseGoodsReturn
{
    [EnableEvent("182")]
    internal partial class PurchaseGoodsReturnEventHandler : ApplicationItemEvent
    {
        public PurchaseGoodsReturnEventHandler()
        {
        }
        /// <summary>
        /// Applies the XML layout before wiring the button. LoadFromInventoryTransferButton fetches
        /// the InvTransferBtnUID item rather than adding it, so that item must already be on the
        /// form when it runs.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
                try
                {
                    FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\PurchaseGoodsReturn\\DORBEFEN_PurchaseGoodsReturnForm.xml", "Purchase Goods Reutrn");
                    LoadFromInventoryTransferButton(itemEvent);
                }
                catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Places the InvTransferBtnUID button at the top of anchor item "10000330", gives it a
        /// translated caption, and links it to a new multi-select choose-from-list of object type
        /// "67". Freezing the form prevents redraws while several properties change. The finally
        /// block releases every COM object it fetched, including the list returned by
        /// CreateChooseFromList, and always unfreezes the form, even after an error.
        /// </summary>
        private void LoadFromInventoryTransferButton(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            form.Freeze(true);

            SAPbouiCOM.Items items = form.Items;
            Item buttonAnchor = items.Item("10000330");
            Item copyToButton = items.Item(InvTransferBtnUID);
            Button buttonSpecific = copyToButton.Specific as Button;
            copyToButton.Enabled = false;
            ChooseFromList cfl = null;
            try
            {
                cfl = CreateChooseFromList(itemEvent.CurrentForm, InvTransferChooseFromListUID, "67", true);
                copyToButton.Top = buttonAnchor.Top;
                copyToButton.Width = 120;
                copyToButton.Visible = true;
                if (buttonSpecific != null) buttonSpecific.Caption = Translation.GetTranslatedMessage("DORBEFEN_FromInventoryTransfer");
                buttonSpecific.ChooseFromListUID = InvTransferChooseFromListUID;
            }
            catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
            finally
            {
                Memory.ReleaseComObject(cfl, buttonSpecific, copyToButton, buttonAnchor, items);
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Keeps the button the same height as anchor "10000330", 1.5 times its width, and 5 pixels
        /// to its left. For example, an anchor 80 wide at Left 500 gives a button 120 wide at Left
        /// 500 - (5 + 120) = 375. The anchor's position changes with the form size, so this runs
        /// after every resize.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                form.Freeze(true);

                // Read but not used by the layout arithmetic below.
                int clientWidth = form.ClientWidth;
                SAPbouiCOM.Items coll = form.Items;
                Item arrow = coll.Item("10000330");
                Item newButt = coll.Item(InvTransferBtnUID);
                try
                {
                    newButt.Height = arrow.Height;
                    newButt.Width = (int)(arrow.Width * 1.5);
                    newButt.Left = arrow.Left - (5 + newButt.Width);
                }
                catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
                finally
                {
                    Memory.ReleaseComObject(arrow, newButt, coll);
                    // The unfreeze sits in the inner finally, so it also runs when the resize
                    // arithmetic throws.
                    form.Freeze(false);
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Errors here are shown in the status bar and logged rather than rethrown, so a failure
        /// still lets the form open, just without the complaint lookup.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Single-select list over DORBEFEN_Complaint objects. The same UID,
                    // CFL_ComplaintDocumentId, is looked up again in OnChooseFromListBefore and
                    // OnChooseFromListAfter.
                    ChooseFromListCreationParams oCFLCreationParams = (ChooseFromListCreationParams)ConnectionHolder.Application.CreateObject(
                       BoCreatableObjectType.cot_ChooseFromListCreationParams);
                    oCFLCreationParams.MultiSelection = false;
                    oCFLCreationParams.ObjectType = "DORBEFEN_Complaint";
                    oCFLCreationParams.UniqueID = "CFL_ComplaintDocumentId";
                    Form oForm = itemEvent.CurrentForm;
                    oForm.ChooseFromLists.Add(oCFLCreationParams);

                    Matrix oMatrix = (Matrix)oForm.Items.Item("38").Specific;
                    var columnDocEntry = oMatrix.Columns.Item("U_CmplDocEntry");
                    columnDocEntry.ChooseFromListUID = "CFL_ComplaintDocumentId";
                    // The alias makes the list return the complaint's DocEntry into the cell the
                    // user picked from.
                    columnDocEntry.ChooseFromListAlias = "DocEntry";
                    columnDocEntry.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_PurchaseGoodsReturn_ComplaintDocEntryColumnCaption");
                    columnDocEntry.Editable = true;

                    var columnDocNum = oMatrix.Columns.Item("U_CmplDocNum");
                    columnDocNum.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_PurchaseGoodsReturn_ComplaintDocNumColumnCaption");
                    // DocNum and Series are display-only. OnChooseFromListAfter briefly unlocks
                    // them to write values, then locks them again.
                    columnDocNum.Editable = false;

                    var columnSerie = oMatrix.Columns.Item("U_CmplSeries");
                    columnSerie.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_PurchaseGoodsReturn_ComplaintSeriesColumnCaption");
                    columnSerie.Editable = false;

                    SAPbouiCOM.Items items = itemEvent.CurrentForm.Items;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                    ExceptionHandler.RegisterError($"{ex.Message}", true, ex);
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Narrows the list before it opens. For the complaint column, it limits complaints to the
        /// document's partner and the line's item. For the inventory-transfer list, it filters by
        /// CardCode from item "4". If that field is empty, no new conditions are set.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Tested by item and column UID rather than by list UID, so only picks made from
                // that matrix column are filtered.
                if (itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_CmplDocEntry")
                {
                    var oForm = itemEvent.CurrentForm;
                    oForm.ChooseFromLists.Item("CFL_ComplaintDocumentId").SetConditions(GetComplaintConditions(oForm, itemEvent));
                }               
                else if (itemEvent.CFL_Event.ChooseFromListUID == InvTransferChooseFromListUID) // from Inventory Transfer
                {
                    EditText editText = itemEvent.CurrentForm.Items.Item("4").Specific as EditText;
                    if (editText != null && !string.IsNullOrEmpty(editText.Value))
                    {
                        var cfl = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID);
                        var conditions = ChooseFromListConditionTools.AddOrConditions(new[] { editText.Value }, "CardCode");
                        cfl.SetConditions(conditions);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Acts only when at least one row was picked. A cancelled list or an empty selection
        /// leaves the form untouched.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var CFL_Event = itemEvent.CFL_Event;
                if (CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    if (CFL_Event.ChooseFromListUID == "CFL_ComplaintDocumentId")
                    {
                        try
                        {
                            Matrix oMatrix = (Matrix)itemEvent.CurrentForm.Items.Item("38").Specific;

                            // The two display columns are unlocked before the cells are written
                            // and locked again in the block at the end.
                            oMatrix.Columns.Item("U_CmplDocNum").Editable = true;
                            oMatrix.Columns.Item("U_CmplSeries").Editable = true;

                            // Only selection row 0 is read, which fits the single-select complaint
                            // list. Each cell write has its own empty catch, so a failure on one
                            // column still lets the others be written.
                            try
                            {
                                ((EditText)oMatrix.GetCellSpecific("U_CmplDocEntry", itemEvent.Row)).Value = CFL_Event.SelectedObjects.GetValue("DocEntry", 0).ToString();
                            }
                            catch
                            {
                            }
                            try
                            {
                                ((EditText)oMatrix.GetCellSpecific("U_CmplDocNum", itemEvent.Row)).Value = CFL_Event.SelectedObjects.GetValue("DocNum", 0).ToString();
                            }
                            catch
                            {
                            }
                            try
                            {
                                ((EditText)oMatrix.GetCellSpecific("U_CmplSeries", itemEvent.Row)).Value = CFL_Event.SelectedObjects.GetValue("Series", 0).ToString();
                            }
                            catch
                            {
                            }

                            try
                            {
                                oMatrix.Columns.Item("U_CmplDocNum").Editable = false;
                                oMatrix.Columns.Item("U_CmplSeries").Editable = false;
                            }
                            catch
                            {
                            }
                        }
                        catch (Exception ex)
                        {
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                            ExceptionHandler.RegisterError($"{ex.Message}", true, ex);
                        }
                    }
                    else if (CFL_Event.ChooseFromListUID == "6")
                    {
                        try
                        {
                            Matrix oMatrix = (Matrix)itemEvent.CurrentForm.Items.Item("38").Specific;
                            oMatrix.Columns.Item("U_CmplDocNum").Editable = true;
                            oMatrix.Columns.Item("U_CmplSeries").Editable = true;

                            try
                            {
                                // SetCellWithoutValidation writes the empty value directly,
                                // without validating the cell.
                                oMatrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplDocEntry", "");
                            }
                            catch
                            {
                            }
                            try
                            {
                                oMatrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplDocNum", "");
                            }
                            catch
                            {
                            }
                            try
                            {
                                oMatrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplSeries", "");
                            }
                            catch
                            {
                            }

                            try
                            {
                                oMatrix.Columns.Item("U_CmplDocNum").Editable = false;
                                oMatrix.Columns.Item("U_CmplSeries").Editable = false;
                            }
                            catch
                            {
                            }
                        }
                        catch (Exception ex)
                        {
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                            ExceptionHandler.RegisterError($"{ex.Message}", true, ex);
                        }
                    }
                    else if (CFL_Event.ChooseFromListUID == InvTransferChooseFromListUID) // from Inventory Transfer
                    {
                        EditText editText = itemEvent.CurrentForm.Items.Item("4").Specific as EditText;
                        // A ref parameter cannot be captured by a lambda, so itemEvent is copied
                        // into a local before Task.Run.
                        var tempItemEvent = itemEvent;
                        var cardCode = editText.Value;
                        if (!string.IsNullOrEmpty(cardCode))
                        {
                            List<int> invTransferDocEntrys = new List<int>();
                            // The transfer list was created with multi-selection, so every
                            // selected row's DocEntry is gathered, not just row 0.
                            for (int i = 0; i < CFL_Event.SelectedObjects.Rows.Count; i++)
                            {
                                invTransferDocEntrys.Add(CFL_Event.SelectedObjects.GetValue("DocEntry", i));
                            }
                            var f = FormUID;
                            // The work runs on a thread-pool task, so this handler returns before
                            // the menu is activated and the form is closed.
                            Task.Run(() => CreateDraftFromCFL(invTransferDocEntrys, f, cardCode, tempItemEvent));
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError($"{ex.Message}", true, ex);
            }
        }

        /// <summary>
        /// Pauses 100 ms and selects the form. It then activates menu item 5907 and reads the
        /// DocEntry returned by the GetLastGoodsReturnDraft query. If that DocEntry is positive, it
        /// appends the transfer lines to that draft and saves it. It then closes the source form
        /// and opens the draft form for that key. Any failure, including a non-zero Update result,
        /// is shown in the status bar and logged.
        /// </summary>
        private void CreateDraftFromCFL(List<int> docEntrys, string FormUID, string cardCode, PItemEvent itemEvent)
        {
            try
            {
                System.Threading.Thread.Sleep(100);
                ConnectionHolder.Application.Forms.Item(FormUID).Select();
                ConnectionHolder.Application.ActivateMenuItem("5907");

                QueryManager qM = new QueryManager();
                qM.CommandText = PickAndPackResourceManager.GetResurce("GetLastGoodsReturnDraft");
                int LastDraftId = 0;
                using (CTRecordset rec = qM.Execute(string.Empty))
                {
                    LastDraftId = rec.Fields.Item("DocEntry").Value;
                }

                // A zero result skips every step below, so nothing is updated or closed.
                if (LastDraftId > 0)
                {
                    Documents draftDoc = (Documents)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oDrafts);
                    draftDoc.GetByKey(LastDraftId);
                    UpdateDraftLines(draftDoc, docEntrys);
                    if (draftDoc.Update() != 0)
                    {
                        throw new Exception(ConnectionHolder.Company.GetLastErrorDescription());
                    }

                    // The mode is set to OK before Close, so the form is closed as unchanged.
                    ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_OK_MODE;
                    ConnectionHolder.Application.Forms.Item(FormUID).Close();

                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, string.Empty, LastDraftId.ToString());

                    // Remove is called on the draft object after the draft form has been opened.
                    draftDoc.Remove();
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError($"{ex.Message}", true, ex);
            }
        }

        /// <summary>
        /// Appends one draft line per record returned by the GetInvTransferLines query, for each
        /// transfer DocEntry in order. Entries of zero or less are skipped.
        /// </summary>
        private void UpdateDraftLines(Documents draftDoc, List<int> docEntrys)
        {
            QueryManager qM = new QueryManager();

            // Positions on the last existing line. If that line already holds an item, a new line
            // is added first, so the first copied record does not overwrite it.
            draftDoc.Lines.SetCurrentLine(draftDoc.Lines.Count - 1);
            if (!string.IsNullOrEmpty(draftDoc.Lines.ItemCode))
            {
                draftDoc.Lines.Add();
            }

            foreach(int docEntry in docEntrys)
            {
                if (docEntry > 0)
                {
                    qM.CommandText = PickAndPackResourceManager.GetResurce("GetInvTransferLines");
                    qM.ClearParameters();
                    qM.AddParameter("InvTransferDocEntry", docEntry);

                    using (CTRecordset rec = qM.Execute(string.Empty))
                    {
                        // Each record fills the current line and then calls Add, so the next
                        // record lands on a fresh line. For example, two transfers with 3 and 2
                        // lines append 5 filled lines.
                        for (int i = 0; i < rec.RecordCount; i++)
                        {
                            draftDoc.Lines.ItemCode = rec.Fields.Item("ItemCode").Value;
                            draftDoc.Lines.Quantity = rec.Fields.Item("Quantity").Value;
                            draftDoc.Lines.ShipDate = rec.Fields.Item("ShipDate").Value;
                            draftDoc.Lines.UoMEntry = rec.Fields.Item("UomEntry").Value;
                            draftDoc.Lines.Currency = rec.Fields.Item("Currency").Value;
                            // The warehouse can be replaced by a drop-ship warehouse through
                            // GetWhs.
                            draftDoc.Lines.WarehouseCode = GetWhs((string)rec.Fields.Item("WhsCode").Value);

                            draftDoc.Lines.UserFields.Fields.Item("U_DocEntry").Value = rec.Fields.Item("U_DocEntry").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_DocNum").Value = rec.Fields.Item("U_DocNum").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_ItemType").Value = rec.Fields.Item("U_ItemType").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_LineNum").Value = rec.Fields.Item("U_LineNum").Value;
                            // These user fields point back to the transfer's DocEntry and LineNum.
                            // U_PickType records "67", the same object type the transfer list was
                            // created with.
                            draftDoc.Lines.UserFields.Fields.Item("U_PickEntry").Value = rec.Fields.Item("DocEntry").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_PickLine").Value = rec.Fields.Item("LineNum").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_PickType").Value = "67";

                            draftDoc.Lines.Add();
                            rec.MoveNext();
                        }
                    }
                }
            }
        }

        private string GetWhs(string whsCode)
        {
            try
            {
                string drpShip = string.Empty;
                if (QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_EnDrpShip").Equals("Y", StringComparison.CurrentCultureIgnoreCase))
                {
                    QueryManager qM = new QueryManager();
                    qM.SimpleTableName = "OBPL";
                    qM.SetSimpleResultFields("U_DropShipWHS");
                    qM.SetSimpleWhereFields("DflWhs");
                    using (CTRecordset rec = qM.ExecuteSimpleParameters(string.Empty, whsCode))
                    {
                        if (rec.RecordCount > 0)
                        {
                            drpShip = (string)rec.Fields.Item("U_DropShipWHS").Value;
                        }
                        if (string.IsNullOrEmpty(drpShip))
                        {
                            drpShip = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DflDropShip");
                        }
                    }
                    return string.IsNullOrEmpty(drpShip) ? whsCode : drpShip;
                }
                return whsCode;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError($"{ex.Message}", true, ex);
                return whsCode;
            }
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx is "182".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "182";
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Builds the condition ((U_BpCode = partner) AND (U_ItemCode = item)) using bracket
        /// counts. The first condition opens 2 and closes 1, and the second opens 1 and closes 2.
        /// The partner code is read from row 0 of the ORPD data source with trailing spaces
        /// trimmed. The item code comes from column "1" on the event's row.
        /// </summary>
        private SAPbouiCOM.Conditions GetComplaintConditions(Form form, PItemEvent itemEvent)
        {
            SAPbouiCOM.Conditions oConditions = new SAPbouiCOM.Conditions();
            SAPbouiCOM.Condition oCondition;

            oCondition = oConditions.Add();
            oCondition.BracketOpenNum = 2;
            oCondition.Alias = "U_BpCode";
            oCondition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            oCondition.CondVal = form.DataSources.DBDataSources.Item("ORPD").GetValue("CardCode", 0).TrimEnd();
            oCondition.BracketCloseNum = 1;
            oCondition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;

            Matrix oMatrix = (Matrix)form.Items.Item("38").Specific;
            string itemCode = ((EditText)oMatrix.GetCellSpecific("1", itemEvent.Row)).Value;

            oCondition = oConditions.Add();
            oCondition.BracketOpenNum = 1;
            oCondition.Alias = "U_ItemCode";
            oCondition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            oCondition.CondVal = itemCode;
            oCondition.BracketCloseNum = 2;

            return oConditions;
        }

        /// <summary>
        /// Adds a list with the given UID, object type and selection mode to the form and returns
        /// it. The creation parameters and the collection are released in finally, so the caller
        /// only owns the returned list and must release it.
        /// </summary>
        private ChooseFromList CreateChooseFromList(Form form, string uniqueId, string objectType, bool multiselectionMode)
        {
            var chooseFromListParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams) as ChooseFromListCreationParams;
            var chooseFromLists = form.ChooseFromLists;
            try
            {
                chooseFromListParams.UniqueID = uniqueId;
                chooseFromListParams.ObjectType = objectType;
                chooseFromListParams.MultiSelection = multiselectionMode;
                return chooseFromLists.Add(chooseFromListParams);
            }
            finally { Memory.ReleaseComObject(chooseFromLists, chooseFromListParams); }
        }
    }
}
