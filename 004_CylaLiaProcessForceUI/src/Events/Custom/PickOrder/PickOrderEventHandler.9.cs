/*
 * Pick Order event handler helpers for the SAP Business One UI API, covering required-item lines
 * and their base documents. Two methods fill the static properties of the shared data selector
 * form and then open it: one lists material lines from a SQL query, the other lists substitute
 * items from a form data table. AddSubstituteLine copies a required-item row into a new last row
 * that carries the substitute's item, revision and quantity. ConfigureBaseDocumentEntryColumn
 * points the base-entry link button at the current row's base document type, and
 * SetPickOrderSeries fills the series, number and DocEntry fields of a new form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Settings.Global;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Common;
using CylaLia.ProcessForce.UI.Extensions.SAP;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    /// <summary>
    /// Handler registered through EnableEvent for "DORBEFEN_PickOrder"; it derives from
    /// ApplicationItemEvent, so its members run as part of item-event handling for that form.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region Fields
        /// <summary>
        /// Static, so one dictionary is shared by every instance of this handler for the life of
        /// the application domain.
        /// </summary>
        private static Dictionary<string, int> SubstituteRowNo = new Dictionary<string, int>(1);
        #endregion

        #region Methods
        /// <summary>
        /// Builds a query over the given document entries and opens the data selector in
        /// multi-select mode so several material lines can be chosen at once. The selector is set
        /// up only through static properties, so all of them must be assigned before OpenForm is
        /// called.
        /// </summary>
        private void OpenMaterialsSelector(List<int> docentrys, CylaLia.Core.UI.Events.PItemEvent itemevent)
        {
            UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = true;

            // Returns only lines whose U_IssueType is 'M', joined to their header for DocNum and
            // to OITM for the item name; the inner join drops any line whose item code has no OITM
            // record. GenerateSqlInStatment turns the entry list into the IN list, for example
            // entries 5 and 9 give "in (5,9)" if it joins them with commas.
            string SQLString = string.Format(@"select t1.""DocNum"",t0.""DocEntry"",T0.""U_LineNum"",t0.""U_ItemCode"", t2.""ItemName"", t0.""U_Quantity"",t0.""U_ActualQty"" ,t0.""U_WhsCode""
								from ""@DORBEFEN_MTR3"" t0
                                inner join ""@DORBEFEN_OMTR"" t1 on t0.""DocEntry""=t1.""DocEntry""
                                inner join OITM t2 on t0.""U_ItemCode""=t2.""ItemCode""
                                where  t0.""U_IssueType""='M' and t0.""DocEntry"" in ({0})", SqlQueryManager.GenerateSqlInStatment(docentrys));
            // FormUid tells the selector which form opened it, so the choice can be sent back to
            // this Pick Order form.
            UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = itemevent.FormUID;
            UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = SQLString;
            UI.Forms.Custom.DataSelector.DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSEL_PM_MaterialsTitle");
            UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = string.Empty;
            // The eight captions follow the eight SELECT columns in order, so a column added to
            // the query needs a caption here and a flag in GridVisibles at the same position.
            UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new[]
            {
                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum")
               ,"DocEntry"
               ,"U_LineNum"
               ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ItemCode")
               ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ItemName")
               ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Qty")
               ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ActQty")
               ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSEL_WhsCode")
            };

            // DocEntry and U_LineNum stay hidden but remain in each row, so the selected line can
            // still be identified by document and line number.
            UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new[]
            {
                true
                ,false
                ,false
                ,true
                ,true
                ,true
                ,true
                ,true
            };

            UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = true;
            // With this false, a query that returns a single row still shows the selector, so the
            // user must confirm even one match.
            UI.Forms.Custom.DataSelector.DataSelectorForm.AutoCallWhenOneResult = false;

            // "PMMOMat" is the identifier the selector passes on with its result, which is how a
            // later handler can tell this selection from the substitute selection.
            UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm("PMMOMat", itemevent, true);
        }

        /// <summary>
        /// Adds a substitute line that copies the accounting, project and partner data of the base
        /// row at baseItemRowIndex but uses the given item code, revision and planned quantity. The
        /// base row itself is left unchanged, so both the original and the substitute stay in
        /// RequiredItems.
        /// </summary>
        private void AddSubstituteLine(IPickOrder udo, int baseItemRowIndex, string substituteItemCode, string substituteItemRevision, double plannedQty)
        {
            // The base row's values are read first because the cursor moves to the last row below,
            // and the values could not be read after that move.
            udo.RequiredItems.SetCurrentLine(baseItemRowIndex);

            // copy all values to new line
            int requiredItemsLine_BaseLineNo = udo.RequiredItems.U_BaseLineNo;
            int requiredItemsLine_BaseEntry = udo.RequiredItems.U_BaseEntry;
            string requiredItemsLine_ItemCode = udo.RequiredItems.U_ItemCode;
            string requiredItemsLine_Revision = udo.RequiredItems.U_Revision;
            string requiredItemsLine_SrcWhsCode = udo.RequiredItems.U_SrcWhsCode;
            double requiredItemsLine_PlannedQty = udo.RequiredItems.U_PlannedQty;
            string requiredItemsLine_AccCode = udo.RequiredItems.U_AccCode;
            string requiredItemsLine_OcrCode = udo.RequiredItems.U_OcrCode;
            string requiredItemsLine_OcrCode2 = udo.RequiredItems.U_OcrCode2;
            string requiredItemsLine_OcrCode3 = udo.RequiredItems.U_OcrCode3;
            string requiredItemsLine_OcrCode4 = udo.RequiredItems.U_OcrCode4;
            string requiredItemsLine_OcrCode5 = udo.RequiredItems.U_OcrCode5;
            string requiredItemsLine_Project = udo.RequiredItems.U_Project;
            string requiredItemsLine_CardCode = udo.RequiredItems.U_BPCode;
            // U_OprCode exists only on PickOrderRequiredItems, so this cast assumes the collection
            // is that type; any other type would make the as-cast null and throw here.
            string requiredItemsLine_OprCode = (udo.RequiredItems as PickOrderRequiredItems).U_OprCode;

            // create a new line in the last position based on the copied values
            udo.RequiredItems.SetCurrentLine(udo.RequiredItems.Count - 1);
            // When the last row is empty it is reused; otherwise a row is added. The writes below
            // rely on the new or reused row being current, for example with rows 0 to 2 and row 2
            // filled, the data lands in a new row 3.
            if ((udo.RequiredItems as PickOrderRequiredItems).IsRowFilled())
                udo.RequiredItems.Add();
            // The document and base type fields are set to fixed values here; only the base entry
            // and base line number come from the copied row.
            udo.RequiredItems.U_DocType = "60";
            udo.RequiredItems.U_BaseLineNo = requiredItemsLine_BaseLineNo;
            udo.RequiredItems.U_BaseEntry = requiredItemsLine_BaseEntry;
            udo.RequiredItems.U_BaseRef = "IT";
            udo.RequiredItems.U_BaseType = "999000001";

            // These plain copies are written first and the substitute values below overwrite three
            // of them, so the order of the two blocks must stay the same.
            udo.RequiredItems.U_ItemCode = requiredItemsLine_ItemCode;
            udo.RequiredItems.U_Revision = requiredItemsLine_Revision;
            udo.RequiredItems.U_SrcWhsCode = requiredItemsLine_SrcWhsCode;
            udo.RequiredItems.U_PlannedQty = requiredItemsLine_PlannedQty;
            udo.RequiredItems.U_AccCode = requiredItemsLine_AccCode;
            udo.RequiredItems.U_OcrCode = requiredItemsLine_OcrCode;
            udo.RequiredItems.U_OcrCode2 = requiredItemsLine_OcrCode2;
            udo.RequiredItems.U_OcrCode3 = requiredItemsLine_OcrCode3;
            udo.RequiredItems.U_OcrCode4 = requiredItemsLine_OcrCode4;
            udo.RequiredItems.U_OcrCode5 = requiredItemsLine_OcrCode5;
            udo.RequiredItems.U_Project = requiredItemsLine_Project;
            udo.RequiredItems.U_BPCode = requiredItemsLine_CardCode;
            (udo.RequiredItems as PickOrderRequiredItems).U_OprCode = requiredItemsLine_OprCode;

            // overwrite substitute data
            udo.RequiredItems.U_ItemCode = substituteItemCode;
            // plannedQty is taken as given; it is not derived from the base row's U_PlannedQty.
            udo.RequiredItems.U_Revision = substituteItemRevision;
            udo.RequiredItems.U_PlannedQty = plannedQty;

            // add new line for future operation
            udo.RequiredItems.Add();
        }

        /// <summary>
        /// Fills the form's "Sub" data table with one row per substitute and opens the selector on
        /// it, labelled with the identifier cflId. An empty list still opens the selector, showing
        /// an empty grid.
        /// </summary>
        private void OpenDataSelectorForm(Form form, List<SubstituteTools.Substitute> substitutes, string whsCode, string cflId, PItemEvent itemEvent)
        {
            // Called before the loop so that ItemName and RevisionName are filled in on the
            // substitute objects before they are written to the table.
            SubstituteTools.GetItemAndRevisionDescription(string.Empty, substitutes);

            // create datatable form substitutes (header form udo) and set show them in selector form
            DataTable dataTable = form.DataSources.DataTables.Item("Sub");
            // The table is cleared first so that rows left from an earlier call are not shown next
            // to the current substitutes.
            DataRows rows = dataTable.Rows;
            rows.Clear();
            foreach (var item in substitutes)
            {
                // Each pass adds one row and writes to index Count - 1, so values always go into
                // the row just added, for example the third substitute fills row 2.
                rows.Add(1);
                int rowIndex = rows.Count - 1;
                dataTable.SetValue("SubCode", rowIndex, item.ItemCode);
                dataTable.SetValue("SubName", rowIndex, item.ItemName);
                dataTable.SetValue("SubRevCode", rowIndex, item.RevisionCode);
                dataTable.SetValue("SubRevName", rowIndex, item.RevisionName);
                dataTable.SetValue("Type", rowIndex, item.Type);
                dataTable.SetValue("Ratio", rowIndex, item.Ratio);
                dataTable.SetValue("InStock", rowIndex, item.InStock);
                dataTable.SetValue("ReqQty", rowIndex, item.RequiredQuantity);
            }

            // set selector form dataSource
            UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = dataTable;
            // Unlike the materials selector, the grid's columns come straight from the "Sub"
            // table, and no GridVisibles array is set here.
            UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = true;
            UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = string.Empty;
            // FormUid points back to this form so the selection can be written into its rows.
            UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = form.UniqueID;
            UI.Forms.Custom.DataSelector.DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_Title");

            // headers
            UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new[]
                                                                                                {
                                                                                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteCode")
                                                                                                    ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteName")
                                                                                                    ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevCode")
                                                                                                    ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevName")
                                                                                                    ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteType")
                                                                                                    ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRatio")
                                                                                                    ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteInStock", whsCode)
                                                                                                    ,CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteReqQty")
                                                                                                };

            // whsCode appears only in the InStock caption; the InStock values were worked out by
            // the code that built the substitutes list.
            UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(cflId, itemEvent, true);
        }

        /// <summary>
        /// Sets up the base-entry link button of the required-items matrix for row rowNo and
        /// returns whether that base type has a standard link target. For the custom document types
        /// it opens the form itself and stops the standard event.
        /// </summary>
        private bool ConfigureBaseDocumentEntryColumn(Form form, IPickOrder udo, int rowNo)
        {
            // Types that find a target set this again; the custom types in the 999000001 range
            // never change it, so they return true.
            bool baseDocumentFound = true;
            udo.RequiredItems.SetCurrentLine(rowNo);

            // When the base type or base entry is missing, the method shows a status-bar error and
            // returns early, before the link button is changed.
            if (string.IsNullOrEmpty(udo.RequiredItems.U_BaseType))
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_NoBaseDocumentTypeDefinedError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return true;
            }
            if (udo.RequiredItems.U_BaseEntry <= 0)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_NoBaseDocumentEntryGivenError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return true;
            }

            // The link button is the ExtendedObject of column "rqIBDECol" in matrix "porRqIMtx",
            // so renaming either item on the form breaks this lookup.
            Column extObject = (form.Items.Item("porRqIMtx").Specific as Matrix).Columns.Item("rqIBDECol");
            LinkedButton btn = extObject.ExtendedObject as LinkedButton;
            // Every case sets both LinkedObject and LinkedObjectType; types with no link target
            // get lf_None and "-1" together.
            switch (udo.RequiredItems.U_BaseType)
            {
                case "16": // SAP - Delivery Notes - Returns
                    btn.LinkedObject = BoLinkedObject.lf_DeliveryNotesReturns;
                    btn.LinkedObjectType = "16";
                    baseDocumentFound = true;
                    break;

                case "203": // SAP - A/R Down Payment
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    baseDocumentFound = false;
                    break;

                case "15": // SAP - Delivery Notes
                    btn.LinkedObject = BoLinkedObject.lf_DeliveryNotes;
                    btn.LinkedObjectType = "15";
                    baseDocumentFound = true;
                    break;

                case "13": // SAP - Invoice
                    btn.LinkedObject = BoLinkedObject.lf_Invoice;
                    btn.LinkedObjectType = "13";
                    baseDocumentFound = true;
                    break;

                case "165": // SAP - Inventory Counting
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    baseDocumentFound = false;
                    break;

                case "166": // SAP - Inventory Posting
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    baseDocumentFound = false;
                    break;

                case "14": // SAP - Invoice - Credit Memo
                    btn.LinkedObject = BoLinkedObject.lf_InvoiceCreditMemo;
                    btn.LinkedObjectType = "14";
                    baseDocumentFound = true;
                    break;

                case "20": // SAP - Goods Receipt PO
                    btn.LinkedObject = BoLinkedObject.lf_GoodsReceiptPO;
                    btn.LinkedObjectType = "20";
                    baseDocumentFound = true;
                    break;

                case "21": // SAP - Goods Returns
                    btn.LinkedObject = BoLinkedObject.lf_GoodsReturns;
                    btn.LinkedObjectType = "21";
                    baseDocumentFound = true;
                    break;

                case "204": // SAP - A/P Down Payment
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    baseDocumentFound = false;
                    break;

                case "18": // SAP - A/P Invoice
                    btn.LinkedObject = BoLinkedObject.lf_PurchaseInvoice;
                    btn.LinkedObjectType = "18";
                    baseDocumentFound = true;
                    break;

                case "163": // SAP - Inventory Opening Balance
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    baseDocumentFound = false;
                    break;

                case "164": // SAP - Inventory Transfer
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    baseDocumentFound = false;
                    break;

                case "19": // SAP - A/P Invoice - Credit Memo
                    btn.LinkedObject = BoLinkedObject.lf_PurchaseInvoiceCreditMemo;
                    btn.LinkedObjectType = "19";
                    baseDocumentFound = true;
                    break;

                case "69": // SAP - Landed Costs
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    baseDocumentFound = false;
                    break;

                case "24": // SAP - Incoming Payment (Receipts)
                    btn.LinkedObject = BoLinkedObject.lf_Receipt;
                    btn.LinkedObjectType = "24";
                    baseDocumentFound = true;
                    break;

                case "25": // SAP - Deposit
                    btn.LinkedObject = BoLinkedObject.lf_Deposit;
                    btn.LinkedObjectType = "25";
                    baseDocumentFound = true;
                    break;

                case "46": // SAP - Vendor Payments
                    btn.LinkedObject = BoLinkedObject.lf_VendorPayment;
                    btn.LinkedObjectType = "46";
                    baseDocumentFound = true;
                    break;

                case "57": // SAP - Checks for Payment
                    btn.LinkedObject = BoLinkedObject.lf_CheckForPayment;
                    btn.LinkedObjectType = "57";
                    baseDocumentFound = true;
                    break;

                case "76": // SAP - Predated Deposit
                    btn.LinkedObject = BoLinkedObject.lf_PredatedDeposit;
                    btn.LinkedObjectType = "76";
                    baseDocumentFound = true;
                    break;

                case "30": // SAP - Journal Posting
                    btn.LinkedObject = BoLinkedObject.lf_JournalPosting;
                    btn.LinkedObjectType = "30";
                    baseDocumentFound = true;
                    break;

                case "58": // SAP - Period Closure
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    baseDocumentFound = false;
                    break;

                case "59": // SAP - Goods Receipt
                    btn.LinkedObject = BoLinkedObject.lf_GoodsReceipt;
                    btn.LinkedObjectType = "59";
                    baseDocumentFound = true;
                    break;

                case "60": // SAP - Goods Issue
                    btn.LinkedObject = BoLinkedObject.lf_GoodsIssue;
                    btn.LinkedObjectType = "60";
                    baseDocumentFound = true;
                    break;


                case "68": // SAP - Work Instructions
                    btn.LinkedObject = BoLinkedObject.lf_WorkInstructions;
                    btn.LinkedObjectType = "68";
                    baseDocumentFound = true;
                    break;

                case "162": // SAP - Inventory Revaluation
                    btn.LinkedObject = BoLinkedObject.lf_StockRevaluation;
                    btn.LinkedObjectType = "162";
                    baseDocumentFound = true;
                    break;

                case "202": // SAP - Production Order
                    btn.LinkedObject = BoLinkedObject.lf_ProductionOrder;
                    btn.LinkedObjectType = "202";
                    baseDocumentFound = true;
                    break;

                case "999000001":
                    //ProcessForce Production Order
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    // Turning bubbling off stops the standard link handling, so the form opened on
                    // the next line is the only one shown.
                    this.SetBubbleEvent(false);
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", udo.RequiredItems.U_BaseEntry.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.PF_MO_Oper);
                    break;

                case "999000004":
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    //ProcessForce Main Order
                    this.SetBubbleEvent(false);
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", udo.RequiredItems.U_BaseEntry.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.PF_MO_MainOper);
                    break;

                case "999000002":
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    //ProcessForce Issue For Production
                    this.SetBubbleEvent(false);
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_24", udo.RequiredItems.U_BaseEntry.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.PF_IssueForProduction);
                    break;
                // An unknown type clears the link and returns false, the same as the listed types
                // that have no target.
                default:
                    btn.LinkedObject = BoLinkedObject.lf_None;
                    btn.LinkedObjectType = "-1";
                    baseDocumentFound = false;
                    break;
            }
            // Only the no-target cases and default return false; every other path, including the
            // early exits, returns true.
            return baseDocumentFound;
        }

        /// <summary>
        /// Sets the Number series + number and DocEntry
        /// </summary>
        /// <param name="form"></param>
        private void SetPickOrderSeries(SAPbouiCOM.Form form)
        {
            // Sets up the fields of a new document: it loads the series for add mode, selects the
            // default series, and fills the next number and next DocEntry. If no series is
            // available it tells the user and closes the form.
            try
            {
                // The form stays frozen while the three fields change, and the finally block
                // unfreezes it on every path.
                form.Freeze(true);
                var porSrsCbx = (form.Items.Item("porSrsCbx").Specific as SAPbouiCOM.ComboBox);
                var porDNmBox = (form.Items.Item("porDNmBox").Specific as SAPbouiCOM.EditText);
                var porDcEBox = (form.Items.Item("porDcEBox").Specific as SAPbouiCOM.EditText);
                // sf_Add loads the series that can be used to add a new document of
                // "DORBEFEN_PickOrder".
                porSrsCbx.ValidValues.LoadSeries("DORBEFEN_PickOrder", BoSeriesMode.sf_Add);
                if (porSrsCbx.ValidValues.Count > 0)
                {
                    // Stays 0 when no entry matches the default series, so the first loaded series
                    // is chosen then.
                    int valueIndex = 0;
                    int defaultSeriesNumber = UI.Events.Helpers.PickOrderHelper.GetDefaultSeries();
                    for (int i = 0; i < porSrsCbx.ValidValues.Count; i++)
                    {
                        // ValidValues hold strings, so the default series number is converted to a
                        // string for the comparison; for example a default of 12 matches the entry
                        // whose Value is "12".
                        if (porSrsCbx.ValidValues.Item(i).Value == defaultSeriesNumber.ToString())
                        {
                            valueIndex = i;
                            break;
                        }
                    }
                    porSrsCbx.Select(valueIndex, BoSearchKey.psk_Index);
                    // The next number depends on the selected series, so it is fetched after
                    // Select, from the value that was actually selected.
                    porDNmBox.Value = UI.Events.Helpers.PickOrderHelper.GetNextNumber(Convert.ToInt32(porSrsCbx.Selected.Value)).ToString();
                    // DocEntry does not depend on the series, and the call passes an empty string.
                    porDcEBox.Value = UI.Events.Helpers.PickOrderHelper.GetNextDocEntry(string.Empty).ToString();
                }
                else
                {
                    // With no series a number cannot be given, so the user is told and the form is
                    // closed in place of loading.
                    CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_NoSeriesAreAvailableError"));
                    form.Close();

                }
            }
            catch (Exception ex)
            {
                // Any failure, including a COM error from the items, is wrapped with the original
                // exception kept as InnerException, so the real cause is still there for logging.
                throw new Exception(string.Format("An error occurred while the Pick Order form was loading."), ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Creates the resize info for this form from its XML layout file and stores it in
        /// formresizer. Any exception from the constructor is passed to the caller unchanged.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is relative, so the file is looked up against the process's working
                // directory.
                formresizer = new FormResizeInfo("UI/Forms/Custom/PickOrder/DORBEFEN_PickOrderForm.xml");

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

    }
}
