/*
 * Extends the SAP Business One form of type 182 with a complaint link on each line of matrix 38
 * and a button that fills a draft from inventory transfers. Before the form loads, an XML form
 * update is applied and the button is placed and bound to a multi-select choose-from-list. After
 * it loads, a complaint choose-from-list is attached to the U_CmplDocEntry column, and resize
 * events keep the button beside the item held in commentsItem. Choose-from-list events narrow the
 * lists by business partner and item, then write, clear or collect the picked values. Collected
 * transfer DocEntries go to a background task that appends their lines to the draft returned by
 * the GetLastGoodsReturnDraft query, updates it, closes the form and opens that draft.
 */
using CylaLia.ProcessForce.UI.Controllers;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.PurchaseGoodsReturn
{
    [EnableEvent(sapFormType: "182")]
    partial class PurchaseGoodsReturnEventHandler : ApplicationItemEvent
    {
        public PurchaseGoodsReturnEventHandler() : base()
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form update runs first so that the button setup that follows can look up the
            // item InvTransferBtnUID on the already updated form.
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\PurchaseGoodsReturn\\DORBEFEN_PurchaseGoodsReturnForm.xml", "Purchase Goods Reutrn");
            LoadFromInventoryTransferButton(itemEvent);
        }

        /// <summary>
        /// Runs inside a Freeze(true)/Freeze(false) pair so the layout changes are drawn once; the
        /// finally block unfreezes the form even when setup throws.
        /// </summary>
        private void LoadFromInventoryTransferButton(PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            frm.Freeze(true);

            SAPbouiCOM.Items items = frm.Items;

            Item commentsItem = items.Item("10000330");
            Item invTransferItem = items.Item(InvTransferBtnUID);
            Button button = invTransferItem.Specific as Button;
            // The button is placed and captioned here but left disabled.
            invTransferItem.Enabled = false;

            ChooseFromList cfl = null;

            try
            {
                // Object type "67" matches the U_PickType value that UpdateDraftLines stamps on
                // copied lines; multi-selection is on, so OnChooseFromListAfter can receive
                // several transfers at once.
                cfl = CreateChooseFromList(itemEvent.CurrentForm, InvTransferChooseFromListUID, "67", true);

                // Only the top is aligned here; OnFormResizeAfter sets the final left, width and
                // height.
                invTransferItem.Top = commentsItem.Top;
                invTransferItem.Width = 120;
                invTransferItem.Visible = true;
                if (button != null)
                {
                    button.Caption = Translation.GetTranslatedMessage("DORBEFEN_FromInventoryTransfer");
                }
                button.ChooseFromListUID = InvTransferChooseFromListUID;
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The returned choose-from-list is released here, since CreateChooseFromList
                // releases only its own parameter and collection wrappers.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl, button, invTransferItem, commentsItem, items);
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Places the button directly left of commentsItem with a 5-pixel gap, at the same height
        /// and 1.5 times its width. For example, a commentsItem with Left 400 and Width 100 gives a
        /// button with Width 150 and Left 400 - (5 + 150) = 245.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            frm.Freeze(true);
            var p = frm.ClientWidth;

            SAPbouiCOM.Items items = frm.Items;

            Item commentsItem = items.Item("10000330");
            Item invTransferItem = items.Item(InvTransferBtnUID);

            try
            {
                invTransferItem.Height = commentsItem.Height;
                invTransferItem.Width = (int)(commentsItem.Width * 1.50f);
                invTransferItem.Left = commentsItem.Left - (5 + invTransferItem.Width);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(commentsItem, invTransferItem, items);
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Registers a single-select choose-from-list over DORBEFEN_Complaint and binds it to
        /// column U_CmplDocEntry of matrix 38, returning the complaint's DocEntry. U_CmplDocNum and
        /// U_CmplSeries are made read-only so they are filled only by OnChooseFromListAfter.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var grp = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams) as SAPbouiCOM.ChooseFromListCreationParams;
                grp.MultiSelection = false;
                grp.ObjectType = "DORBEFEN_Complaint";
                grp.UniqueID = "CFL_ComplaintDocumentId";

                var form = itemEvent.CurrentForm;
                form.ChooseFromLists.Add(grp);
                Matrix mtx = form.Items.Item("38").Specific as Matrix;
                SAPbouiCOM.Column col = mtx.Columns.Item("U_CmplDocEntry");
                col.ChooseFromListUID = "CFL_ComplaintDocumentId";
                col.ChooseFromListAlias = "DocEntry";
                col.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_PurchaseGoodsReturn_ComplaintDocEntryColumnCaption");
                col.Editable = true;

                SAPbouiCOM.Column colDoc = mtx.Columns.Item("U_CmplDocNum");
                colDoc.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_PurchaseGoodsReturn_ComplaintDocNumColumnCaption");
                colDoc.Editable = false;

                SAPbouiCOM.Column colDocSeries = mtx.Columns.Item("U_CmplSeries");
                colDocSeries.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_PurchaseGoodsReturn_ComplaintSeriesColumnCaption");
                colDocSeries.Editable = false;

                SAPbouiCOM.Items items = itemEvent.CurrentForm.Items;
            }
            catch (Exception e)
            {
                // Errors are both shown on the status bar and registered, so a failed setup does
                // not stop the form from opening.
                StatusBarTools.DisplayErrorMessage(e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Sets filter conditions just before a list opens. The complaint list is limited by
        /// partner and line item through GetComplaintConditions. The transfer list is limited to
        /// CardCode equal to the value in item 4, and when that value is empty its conditions are
        /// left untouched.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_CmplDocEntry")
            {
                var sapForm = itemEvent.CurrentForm;
                sapForm.ChooseFromLists.Item("CFL_ComplaintDocumentId").SetConditions(GetComplaintConditions(sapForm, itemEvent));
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == InvTransferChooseFromListUID)
            {
                EditText editTxt = itemEvent.CurrentForm.Items.Item("4").Specific as EditText;

                if (editTxt != null && !string.IsNullOrEmpty(editTxt.Value))
                {
                    ChooseFromList cfl = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID);
                    Conditions cond = ChooseFromListConditionTools.AddOrConditions(new[] { editTxt.Value }, "CardCode");
                    cfl.SetConditions(cond);
                }
            }
        }

        /// <summary>
        /// Handles the three lists by UID and does nothing when the selection is null or empty.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent choose = itemEvent.CFL_Event;

                if (choose.SelectedObjects != null && choose.SelectedObjects.Rows.Count > 0)
                {
                    if (choose.ChooseFromListUID == "CFL_ComplaintDocumentId")
                    {
                        Matrix mtx = itemEvent.CurrentForm.Items.Item("38").Specific as Matrix;
                        // The two read-only complaint columns are opened for writing and closed
                        // again at the end of this branch.
                        mtx.Columns.Item("U_CmplDocNum").Editable = true;
                        mtx.Columns.Item("U_CmplSeries").Editable = true;
                        // Each cell write has its own empty catch, so one failing cell does not
                        // stop the others or the closing of the columns.
                        try
                        {
                            (mtx.GetCellSpecific("U_CmplDocEntry", itemEvent.Row) as EditText).Value = choose.SelectedObjects.GetValue("DocEntry", 0).ToString();
                        }
                        catch { }
                        try
                        {
                            (mtx.GetCellSpecific("U_CmplDocNum", itemEvent.Row) as EditText).Value = choose.SelectedObjects.GetValue("DocNum", 0).ToString();
                        }
                        catch { }
                        try
                        {
                            (mtx.GetCellSpecific("U_CmplSeries", itemEvent.Row) as EditText).Value = choose.SelectedObjects.GetValue("Series", 0).ToString();
                        }
                        catch { }
                        try
                        {
                            mtx.Columns.Item("U_CmplDocNum").Editable = false;
                            mtx.Columns.Item("U_CmplSeries").Editable = false;
                        }
                        catch { }
                    }
                    else if (choose.ChooseFromListUID == "6")
                    {
                        // A selection from list "6" empties the three complaint cells of the event
                        // row, using the same open, write and close pattern as the branch above.
                        Matrix mtx = itemEvent.CurrentForm.Items.Item("38").Specific as Matrix;
                        mtx.Columns.Item("U_CmplDocNum").Editable = true;
                        mtx.Columns.Item("U_CmplSeries").Editable = true;
                        try
                        {
                            mtx.SetCellWithoutValidation(itemEvent.Row, "U_CmplDocEntry", "");
                        }
                        catch { }
                        try
                        {
                            mtx.SetCellWithoutValidation(itemEvent.Row, "U_CmplDocNum", "");
                        }
                        catch { }
                        try
                        {
                            mtx.SetCellWithoutValidation(itemEvent.Row, "U_CmplSeries", "");
                        }
                        catch { }
                        try
                        {
                            mtx.Columns.Item("U_CmplDocNum").Editable = false;
                            mtx.Columns.Item("U_CmplSeries").Editable = false;
                        }
                        catch { }
                    }
                    else if (choose.ChooseFromListUID == InvTransferChooseFromListUID)
                    {
                        EditText editTxt = itemEvent.CurrentForm.Items.Item("4").Specific as EditText;
                        // A ref parameter cannot be captured by a lambda, so the event is copied
                        // into a local before it is handed to Task.Run.
                        PItemEvent tempItemEvent = itemEvent;
                        string cardCode = editTxt.Value;

                        if (!string.IsNullOrEmpty(cardCode))
                        {
                            List<int> invTransferDocEntrys = new List<int>();
                            // Every selected row contributes its DocEntry; duplicates are kept,
                            // and nonpositive values are skipped later in UpdateDraftLines.
                            for (int i = 0; i < choose.SelectedObjects.Rows.Count; i++)
                            {
                                invTransferDocEntrys.Add(choose.SelectedObjects.GetValue("DocEntry", i));
                            }
                            Task.Run(() => CreateDraftFromCFL(invTransferDocEntrys, FormUID, cardCode, tempItemEvent));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage(e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Runs on a worker thread started by OnChooseFromListAfter. It re-finds the form by
        /// FormUID, selects it and activates menu 5907, then reads one DocEntry from the
        /// GetLastGoodsReturnDraft query. When that DocEntry is 0 or less, nothing further happens.
        /// All errors go to the status bar and the error register instead of propagating to the
        /// caller.
        /// </summary>
        private void CreateDraftFromCFL(List<int> docEntrys, string FormUID, string cardCode, PItemEvent itemEvent)
        {
            try
            {
                // Waits 100 ms before looking up the form by FormUID.
                System.Threading.Thread.Sleep(100);
                var openForm = ConnectionHolder.Application.Forms.Item(FormUID);
                openForm.Select();

                ConnectionHolder.Application.ActivateMenuItem("5907");

                QueryManager qm = new QueryManager();

                qm.CommandText = PickAndPackResourceManager.GetResurce("GetLastGoodsReturnDraft");

                int draftDocEntry = 0;

                using (var r = qm.Execute(string.Empty))
                {
                    draftDocEntry = r.Fields.Item("DocEntry").Value;
                }

                if (draftDocEntry > 0)
                {
                    var draftDoc = (Documents)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oDrafts);
                    draftDoc.GetByKey(draftDocEntry);

                    UpdateDraftLines(draftDoc, docEntrys);

                    // The DI API reports failure through a nonzero return code rather than an
                    // exception, so it is turned into one carrying the company's last error text.
                    if (draftDoc.Update() != 0)
                    {
                        throw new Exception(ConnectionHolder.Company.GetLastErrorDescription());
                    }

                    // The mode is set to OK before Close, and the draft is then opened in its own
                    // form by its DocEntry.
                    openForm.Mode = BoFormMode.fm_OK_MODE;
                    openForm.Close();
                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "", draftDocEntry.ToString());
                    draftDoc.Remove();
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage(e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Appends one draft line per row of GetInvTransferLines for each transfer DocEntry. It
        /// first moves to the last existing line and, if that line already has an ItemCode, adds a
        /// new one so that line is not overwritten. Each row's values are written to the current
        /// line, followed by Add, so the loop always ends with an added line after the last written
        /// row.
        /// </summary>
        private void UpdateDraftLines(Documents draftDoc, List<int> docEntrys)
        {
            QueryManager qm = new QueryManager();
            draftDoc.Lines.SetCurrentLine(draftDoc.Lines.Count - 1);

            if (!string.IsNullOrEmpty(draftDoc.Lines.ItemCode))
            {
                draftDoc.Lines.Add();
            }

            foreach (var docEntry in docEntrys)
            {
                // A nonpositive DocEntry is skipped without running the query.
                if (docEntry <= 0)
                {
                    continue;
                }

                qm.CommandText = PickAndPackResourceManager.GetResurce("GetInvTransferLines");
                // Parameters are cleared on every pass because the same QueryManager is reused for
                // each transfer.
                qm.ClearParameters();
                qm.AddParameter("InvTransferDocEntry", docEntry);

                using (var r = qm.Execute(string.Empty))
                {
                    for (int i = 0; i < r.RecordCount; i++)
                    {
                        draftDoc.Lines.ItemCode = r.Fields.Item("ItemCode").Value;
                        draftDoc.Lines.Quantity = r.Fields.Item("Quantity").Value;
                        draftDoc.Lines.ShipDate = r.Fields.Item("ShipDate").Value;
                        draftDoc.Lines.UoMEntry = r.Fields.Item("UomEntry").Value;
                        draftDoc.Lines.Currency = r.Fields.Item("Currency").Value;
                        // The warehouse is run through GetWhs, so with drop-ship enabled the
                        // transfer's warehouse may be replaced by a configured one.
                        draftDoc.Lines.WarehouseCode = GetWhs((string)r.Fields.Item("WhsCode").Value);
                        draftDoc.Lines.UserFields.Fields.Item("U_DocEntry").Value = r.Fields.Item("U_DocEntry").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_DocNum").Value = r.Fields.Item("U_DocNum").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_ItemType").Value = r.Fields.Item("U_ItemType").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_LineNum").Value = r.Fields.Item("U_LineNum").Value;
                        // U_PickEntry, U_PickLine and U_PickType link the new line back to the
                        // transfer row it came from.
                        draftDoc.Lines.UserFields.Fields.Item("U_PickEntry").Value = r.Fields.Item("DocEntry").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_PickLine").Value = r.Fields.Item("LineNum").Value;
                        draftDoc.Lines.UserFields.Fields.Item("U_PickType").Value = "67";
                        draftDoc.Lines.Add();

                        // MoveNext is needed because the loop counts rows by index while the
                        // fields are always read from the recordset's current row.
                        r.MoveNext();
                    }
                }
            }
        }

        private string GetWhs(string whsCode)
        {
            try
            {
                string toWhsCode = string.Empty;
                if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_EnDrpShip").Equals("y", StringComparison.CurrentCultureIgnoreCase))
                {
                    var qm = new QueryManager();
                    qm.SimpleTableName = "OBPL";
                    qm.SetSimpleResultFields(new[] { "U_DropShipWHS" });
                    qm.SetSimpleWhereFields(new[] { "DflWhs" });

                    using (var r = qm.ExecuteSimpleParameters("", whsCode))
                    {
                        if (r.RecordCount > 0)
                        {
                            toWhsCode = (string)r.Fields.Item("U_DropShipWHS").Value;
                        }

                        if (string.IsNullOrEmpty(toWhsCode))
                        {
                            toWhsCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DflDropShip");
                        }
                    }
                    return !string.IsNullOrEmpty(toWhsCode) ? toWhsCode : whsCode;
                }
                return whsCode;
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                return whsCode;
            }
        }

        /// <summary>
        /// Only form type 182 is handled, matching the sapFormType in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "182";
        }
        
        /// <summary>
        /// Builds ((U_BpCode = CardCode) AND (U_ItemCode = itemCode)). The first condition opens
        /// two brackets and closes one, and the second opens one and closes two. CardCode comes
        /// from row 0 of the ORPD data source with trailing spaces trimmed; the item code comes
        /// from column "1" of the matrix row that raised the event.
        /// </summary>
        private Conditions GetComplaintConditions(Form form, PItemEvent itemEvent)
        {
            Conditions conditions = new Conditions();

            Condition condition = conditions.Add();
            condition.BracketOpenNum = 2;
            condition.Alias = "U_BpCode";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = ((DBDataSource)form.DataSources.DBDataSources.Item("ORPD")).GetValue("CardCode" , 0).TrimEnd();
            condition.BracketCloseNum = 1;
            condition.Relationship = BoConditionRelationship.cr_AND;

            Matrix mtx = form.Items.Item("38").Specific as Matrix;

            string itemCode = ((EditText)mtx.GetCellSpecific("1", itemEvent.Row)).Value;

            Condition condition1 = conditions.Add();
            condition1.BracketOpenNum = 1;
            condition1.Alias = "U_ItemCode";
            condition1.Operation = BoConditionOperation.co_EQUAL;
            condition1.CondVal = itemCode;
            condition1.BracketCloseNum = 2;

            return conditions;
        }

        /// <summary>
        /// Adds a choose-from-list to the form and returns it. The parameter object and the
        /// collection wrapper are released in the finally block, and the caller is left to release
        /// the returned list.
        /// </summary>
        private SAPbouiCOM.ChooseFromList CreateChooseFromList(SAPbouiCOM.Form form,
            string uniqueId, string objectType, bool multiselectionMode)
        {
            ChooseFromListCreationParams cflParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams) as ChooseFromListCreationParams;

            ChooseFromListCollection cfls = form.ChooseFromLists;
            try
            {
                cflParams.UniqueID = uniqueId;
                cflParams.ObjectType = objectType;
                cflParams.MultiSelection = multiselectionMode;
                return cfls.Add(cflParams);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfls, cflParams);
            }
        }
    }
}
