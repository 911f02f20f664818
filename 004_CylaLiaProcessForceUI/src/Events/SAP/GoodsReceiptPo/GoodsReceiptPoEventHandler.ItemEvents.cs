/*
 * Adds a button to the Goods Receipt PO form (type "143") that opens a multi-select
 * choose-from-list of object type "67", and turns the chosen documents into lines of a draft. On
 * load, the form layout is updated from an XML file and the button is bound to a new
 * choose-from-list; on resize, the button is sized and placed beside item "10000330". Before the
 * list opens, it is filtered to the card code in item "4". After a selection, the chosen DocEntry
 * values go to a background task that activates menu "5907", loads the newest draft, appends the
 * fetched lines and reopens the draft. Data-selector events start creation or opening of
 * quality-control tests.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.Core.UI.Tools.DataSelector;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceiptPo;
using Form = SAPbouiCOM.Form;




namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceiptPo
{
    [EnableEvent("143")]
    partial class GoodsReceiptPoEventHandler : ApplicationItemEvent
    {
        public GoodsReceiptPoEventHandler()
        {

        }



        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The XML layout is applied first and the button is configured after it; both run
            // while the form is still loading.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\GoodsReceiptPo\DORBEFEN_GoodsReceiptPoForm.xml", "Goods Receipt PO");
            LoadFromInventoryTransferButton(itemEvent);
        }


        #region "Pick n pack"
        /// <summary>
        /// Freezes the form while it creates the choose-from-list, aligns the button's Top with
        /// item "10000330", makes the button visible and binds it to the list. Errors are reported
        /// rather than thrown. The finally block releases the COM objects, including the returned
        /// list, and unfreezes the form whatever happens.
        /// </summary>
        void LoadFromInventoryTransferButton(PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            frm.Freeze(true);
            Items oItems = frm.Items;
            Item dueDate = oItems.Item("10000330");
            Item button = oItems.Item(InvTransferBtnUID);
            Button oButton = button.Specific as Button;
            button.Enabled = false;
            ChooseFromList cfl = null;

            try
            {


                // The last argument turns on multi-selection, which is why OnChooseFromListAfter
                // loops over every selected row.
                cfl = CreateChooseFromList(itemEvent.CurrentForm, InvTransferChooseFromListUID, "67", true);
                button.Top = dueDate.Top;
                // This width is set at load; OnFormResizeAfter recomputes it from item "10000330"
                // whenever the form is resized.
                button.Width = (int)120;


                button.Visible = true;
                if (oButton != null)
                    oButton.Caption = Translation.GetTranslatedMessage("DORBEFEN_FromInventoryTransfer");
                oButton.ChooseFromListUID = InvTransferChooseFromListUID;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(cfl, oButton, button, dueDate, oItems);
                frm.Freeze(false);
            }

        }
        #endregion

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the list created for the button is filtered; other choose-from-lists on the
            // form pass through untouched.
            if (itemEvent.CFL_Event.ChooseFromListUID == InvTransferChooseFromListUID)
            {
                SAPbouiCOM.EditText customerEdit = itemEvent.CurrentForm.Items.Item("4").Specific as SAPbouiCOM.EditText;
                // With no card code in item "4", no condition is set here and the list's
                // conditions stay as they were.
                if (customerEdit != null && !string.IsNullOrEmpty(customerEdit.Value))
                {

                    var ocfl = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID);
                    // Builds an OR condition on CardCode from a single value, so only records with
                    // the form's card code are offered.
                    var conds = ChooseFromListConditionTools.AddOrConditions(new string[] { customerEdit.Value }, "CardCode");
                    ocfl.SetConditions(conds);

                }

            }
        }


        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl_event = itemEvent.CFL_Event;
                // Acts only when rows were picked in the button's list; an empty selection or any
                // other list does nothing.
                if (cfl_event.SelectedObjects != null && cfl_event.SelectedObjects.Rows.Count > 0 && cfl_event.ChooseFromListUID == InvTransferChooseFromListUID)
                {
                    SAPbouiCOM.EditText customerEdit = itemEvent.CurrentForm.Items.Item("4").Specific as SAPbouiCOM.EditText;
                    string cardCode = customerEdit.Value;

                    // The card code is read here, on the event thread, and passed to the task as a
                    // plain string.
                    if (!string.IsNullOrEmpty(cardCode))
                    {
                        List<int> invTransferDocEntrys = new List<int>();
                        // Collects the DocEntry of every selected row; for example, picking three
                        // documents yields a list of three entries.
                        for (int i = 0; i < cfl_event.SelectedObjects.Rows.Count; i++)
                            invTransferDocEntrys.Add(cfl_event.SelectedObjects.GetValue("DocEntry", i));

                        // The draft work runs on a pool thread, so this handler returns first.
                        // Errors there are caught inside CreateDraftFromCFL, not by the catch
                        // below.
                        Task.Run(() =>
                        {
                            CreateDraftFromCFL(invTransferDocEntrys, FormUID, cardCode);
                        });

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
        /// Selects the form by its UID, activates menu "5907", then reads the DocEntry returned by
        /// the GetLastGoodsReceiptPODraft query. When it is positive, lines from every selected
        /// document are appended and the draft is updated. The original form is then set to OK mode
        /// and closed, and the draft form for that DocEntry is opened.
        /// </summary>
        void CreateDraftFromCFL(List<int> docEntrys, string FormUID, string cardCode)
        {
            try
            {
                // Waits 100 ms before touching the form from this background thread.
                Thread.Sleep(100);

                ConnectionHolder.Application.Forms.Item(FormUID).Select();
                ConnectionHolder.Application.ActivateMenuItem("5907");

                QueryManager queryManager = new QueryManager();
                queryManager.CommandText = PickAndPackResourceManager.GetResurce("GetLastGoodsReceiptPODraft");

                int maxDocEntry = 0;
                using (var recordset = queryManager.Execute(string.Empty))
                    maxDocEntry = recordset.Fields.Item("DocEntry").Value;


                // A DocEntry of 0 or less skips every draft change and leaves the form open.
                if (maxDocEntry > 0)
                {
                    global::SAPbobsCOM.Documents draftDoc = ConnectionHolder.Company.GetBusinessObject(global::SAPbobsCOM.BoObjectTypes.oDrafts);
                    draftDoc.GetByKey(maxDocEntry);

                    UpdateDraftLines(draftDoc, docEntrys);

                    // Update returns non-zero on failure; the company's last error text is thrown
                    // and reported by the catch below, before the form is closed.
                    if (draftDoc.Update() != 0)
                        throw new Exception(ConnectionHolder.Company.GetLastErrorDescription());
                    ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_OK_MODE;
                    ConnectionHolder.Application.Forms.Item(FormUID).Close();
                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "", maxDocEntry.ToString());

                    draftDoc.Remove();
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }

        /// <summary>
        /// Appends rows to the draft. For each positive DocEntry it runs GetInvTransferLines with
        /// that entry as a parameter and copies each returned row. The warehouse is mapped through
        /// GetWhs, and the source entry and line are stored in U_PickEntry and U_PickLine, with
        /// U_PickType "67".
        /// </summary>
        void UpdateDraftLines(global::SAPbobsCOM.Documents draftDoc, List<int> docEntrys)
        {

            QueryManager queryManager = new QueryManager();
            // The copy loop below always fills the current line and then adds a row, so the
            // current line must be empty before the loop starts.
            draftDoc.Lines.SetCurrentLine(draftDoc.Lines.Count - 1);
            if (!string.IsNullOrEmpty(draftDoc.Lines.ItemCode))//check if last line has filled in detail otherwise fill in but not add new row
                draftDoc.Lines.Add();

            foreach (int docEntry in docEntrys)
            {
                // Entries of 0 or less are skipped without a query.
                if (docEntry > 0)
                {
                    queryManager.CommandText = PickAndPackResourceManager.GetResurce("GetInvTransferLines");
                    // Parameters are cleared on each pass so that the previous entry's value is
                    // not carried into the next query.
                    queryManager.ClearParameters();
                    queryManager.AddParameter("InvTransferDocEntry", docEntry);

                    using (var lines = queryManager.Execute(string.Empty))
                    {
                        for (int i = 0; i < lines.RecordCount; i++)
                        {
                            draftDoc.Lines.ItemCode = lines.Fields.Item("ItemCode").Value;
                            draftDoc.Lines.Quantity = lines.Fields.Item("Quantity").Value;
                            draftDoc.Lines.ShipDate = lines.Fields.Item("ShipDate").Value;
                            draftDoc.Lines.UoMEntry = lines.Fields.Item("UomEntry").Value;
                            draftDoc.Lines.Currency = lines.Fields.Item("Currency").Value;
                            draftDoc.Lines.WarehouseCode = GetWhs((string)lines.Fields.Item("WhsCode").Value);


                            draftDoc.Lines.UserFields.Fields.Item("U_DocEntry").Value = lines.Fields.Item("U_DocEntry").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_DocNum").Value = lines.Fields.Item("U_DocNum").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_ItemType").Value = lines.Fields.Item("U_ItemType").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_LineNum").Value = lines.Fields.Item("U_LineNum").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_PickEntry").Value = lines.Fields.Item("DocEntry").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_PickLine").Value = lines.Fields.Item("LineNum").Value;
                            draftDoc.Lines.UserFields.Fields.Item("U_PickType").Value = "67";

                            // Each copied row is followed by Add, so the draft ends with one empty
                            // line, the same state the check before the loop prepares.
                            draftDoc.Lines.Add();
                            // The recordset is advanced by hand, while the loop count comes from
                            // RecordCount.
                            lines.MoveNext();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the warehouse for a line. If the U_EnDrpShip config value is "Y" (any case), it
        /// looks up U_DropShipWHS in OBPL where DflWhs equals the given code, then falls back to
        /// U_DflDropShip from the config, then to the given code. For example, with the value "N",
        /// or with "Y" but both lookups empty, the code comes back unchanged. Any exception is
        /// logged and the original code is returned.
        /// </summary>
        string GetWhs(string whsCode)
        {
            try
            {
                string whs = string.Empty;
                if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_EnDrpShip").Equals("Y", StringComparison.CurrentCultureIgnoreCase))
                {
                    QueryManager queryManager = new QueryManager();
                    queryManager.SimpleTableName = "OBPL";
                    queryManager.SetSimpleResultFields(new[] { "U_DropShipWHS" });
                    queryManager.SetSimpleWhereFields(new[] { "DflWhs" });

                    using (var recordSet = queryManager.ExecuteSimpleParameters("", new object[] { whsCode }))
                    {
                        if (recordSet.RecordCount > 0)
                            whs = (string)recordSet.Fields.Item("U_DropShipWHS").Value;
                        if (string.IsNullOrEmpty(whs))
                            whs = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DflDropShip");
                    }

                    return !string.IsNullOrEmpty(whs) ? whs : whsCode;
                }
                else
                    return whsCode;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return whsCode;
            }
        }

        /// <summary>
        /// Matches the button's height to item "10000330", makes it 1.5 times as wide and places it
        /// to that item's left with a 5-pixel gap. For example, with the item at Left 400 and Width
        /// 80, the button gets Width 120 and Left 400 - 125 = 275.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            frm.Freeze(true);
            Items oItems = frm.Items;
            Item qualityDescButton = oItems.Item("10000330");
            Item button = oItems.Item(InvTransferBtnUID);

            try
            {
                button.Height = qualityDescButton.Height;
                button.Width = (int)(qualityDescButton.Width * 1.5f);
                button.Left = qualityDescButton.Left - (5 + button.Width);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(qualityDescButton, button, oItems);
                frm.Freeze(false);
            }

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {

            // Reacts only when a data selector form UID is recorded and the event's form is a
            // Goods Receipt PO; the two Type checks below are independent.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
                ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "143")
            {

                // QUALITY CONTROL

                if (evargs.Type == "DORBEFEN_CreateQCT")
                {

                    // Passes in the shared quality control data held by GoodsReceiptPoForm.
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, GoodsReceiptPoForm.QualityControlData);
                }

                if (evargs.Type == "DORBEFEN_OpenQCT")
                {
                    QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }




        }


        /// <summary>
        /// Restricts the handler to form type "143", the same type named in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "143";
        }

        /// <summary>
        /// Adds a choose-from-list to the given form with the supplied UID, object type and
        /// selection mode. The creation params and the collection are released after Add; the
        /// returned list is released by the caller, LoadFromInventoryTransferButton.
        /// </summary>
        ChooseFromList CreateChooseFromList(Form form, string uniqueId, string objectType, bool multiselectionMode)
        {
            ChooseFromListCreationParams creationParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams) as ChooseFromListCreationParams;
            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;

            try
            {
                creationParams.UniqueID = uniqueId;
                creationParams.ObjectType = objectType;
                creationParams.MultiSelection = multiselectionMode;
                return chooseFromLists.Add(creationParams);
            }
            finally
            {
                Memory.ReleaseComObject(chooseFromLists, creationParams);
            }
        }
    }
}
