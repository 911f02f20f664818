/*
 * Adds two quality-control actions to the goods receipt form's context menu: listing the existing
 * quality control tests, and starting a new test from a matching test protocol. OnMenuClickBefore
 * sends each click, by menu UID, to OpenExistingQCT or CreateQCTest. Each of these sets the static
 * fields of DataSelectorForm (owner form UID, SQL text, title, captions, visibility flags) and
 * then calls OpenForm, so every field must be set before that call. The selector reports the
 * user's choice under its own menu key. Each query is written twice, once with MSSQL bracketed
 * names and once with double-quoted names, and ConnectionHolder.DbType picks one.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.MaterialsRequirementPlanning;
using CylaLia.ProcessForce.UI.Events.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemFilterForm;
using CylaLia.ProcessForce.UI.Forms.Custom.SalesForecast;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using CylaLia.ProcessForce.UI.Forms.SAP.InventoryCounting;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemUoMDefinition;
using CylaLia.ProcessForce.UI.Forms.SAP.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.SAP.ProductionOrder;
using CylaLia.ProcessForce.UI.Forms.SAP.Settings;
using CylaLia.ProcessForce.UI.Forms.UserMenu.Reports.Standard;
using SAPbouiCOM;
using System;
using CylaLia.Core.Tools.Forms;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.UI.Utilities;
using CylaLia.ProcessForce.UI.Forms.Custom.MonitorForms.ProductionOrders;
using CylaLia.ProcessForce.API.UI.UiException;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")] //Goods Receipt PO
    internal class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The two UIDs are tested with separate ifs, but a click carries one UID, so at most
            // one branch runs.
            if (menuEvent.MenuUID == "DORBEFEN_OpenExsitingQualityControlTest")
                OpenExistingQCT(ref menuEvent, BubbleEvent);
            if (menuEvent.MenuUID == "DORBEFEN_CreateQualityControlTest")
                CreateQCTest(ref menuEvent, BubbleEvent);
        }

        /// <summary>
        /// Returns true when the protocol query returns at least one row; the using block disposes
        /// the recordset on both return paths.
        /// </summary>
        private bool TestProtocolExistsGoodReceipt(string itemCode, string bpCode)
        {
            var qry = new QualityControlBaseQueries();

            using (var recordset = qry.TestProtocolExistsGoodReceipt(string.Empty, itemCode, bpCode))
            {
                if (recordset.RecordCount > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Same pattern as TestProtocolExistsGoodReceipt, but the lookup is for quality control
        /// tests of an item on a given document entry.
        /// </summary>
        private bool QCTExists(string itemCode, int docEntry)
        {
            var qry = new QualityControlBaseQueries();

            using (var recordset = qry.QCTExistsGoodReceipt(string.Empty, itemCode, docEntry))
            {
                if (recordset.RecordCount > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Lists the existing quality control tests for the first row's item in a selector whose
        /// choice is sent back under the menu key "DORBEFEN_OpenQCT".
        /// </summary>
        private void OpenExistingQCT(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var thisForm = menuEvent.CurrentForm;

            DBDataSource dbGoodsReceiptPoRow = thisForm.DataSources.DBDataSources.Item("IGN1");
            // Only row 0 of the row data source is read, so the listed tests are for the first
            // line's item even when the document has several lines.
            string itemCode = dbGoodsReceiptPoRow.GetValue("ItemCode", 0).ToString();

            thisForm.DataSources.DBDataSources.Item("OIGN");

            // int.Parse throws when the document entry is empty or not numeric; the error is then
            // shown and the menu action stops.
            int docEntry;
            try
            {
                // The document entry is also read from row 0 of the row data source, not from the
                // header.
                docEntry = int.Parse(dbGoodsReceiptPoRow.GetValue("DocEntry", 0).ToString());
            }
            catch (FormatException ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                return;
            }

            string formUid = thisForm.UniqueID;

            // These DataSelectorForm members are static, so whatever the last caller set is what
            // OpenForm uses; FormUid ties the returned choice to this form.
            DataSelectorForm.FormUid = formUid;

            // Single quotes in the item code are doubled before it goes into the N'...' literal,
            // so A'1 becomes A''1 and a null code becomes an empty string. docEntry is an int, so
            // it needs no escaping. U_MnfOrder is compared with the document entry. The two
            // dialects differ only in how identifiers are quoted and in the case of the n prefix.
            DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.MSSQL ? "SELECT  U_TransType, U_MnfOrder, U_MnfOprCode, U_QcTestNo, U_Description, U_ItemCode, U_UoM, U_RevCode, U_WhsCode, U_ComplaintNo,U_PrjCode,Series, DocNum, U_InsCode, U_Status, U_Created, U_Start, U_OnHold, U_WaitingNcmr, U_Closed, U_TestStatus, U_PassFailDate, DocEntry FROM [@DORBEFEN_OQCT] WHERE U_ItemCode = N'{0}' AND U_MnfOrder = N'{1}' "
                : "SELECT  \"U_TransType\", \"U_MnfOrder\", \"U_MnfOprCode\", \"U_QcTestNo\", \"U_Description\", \"U_ItemCode\", \"U_UoM\", \"U_RevCode\", \"U_WhsCode\", \"U_ComplaintNo\",\"U_PrjCode\",\"Series\", \"DocNum\", \"U_InsCode\", \"U_Status\", \"U_Created\", \"U_Start\", \"U_OnHold\", \"U_WaitingNcmr\", \"U_Closed\", \"U_TestStatus\", \"U_PassFailDate\", \"DocEntry\" FROM \"@DORBEFEN_OQCT\" WHERE \"U_ItemCode\" = n'{0}' AND \"U_MnfOrder\" = n'{1}' ", (itemCode ?? string.Empty).Replace("'", "''"), docEntry);

            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_QCTestsDataSelector_Title");

            // There are 23 flags, one for each selected column in SELECT order. The final false
            // hides the 23rd column, DocEntry.
            DataSelectorForm.GridVisibles = new bool[]
            {
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,
                                         false
            };

            // There are 22 captions, one for each visible column in SELECT order; the hidden
            // DocEntry has none. If a column is added or moved, the query, the flags and the
            // captions must all change together.
            DataSelectorForm.GridCaptions = new string[]
            {
                                         Translation.GetTranslatedMessage("DORBEFEN_TransactionType"),
                                         Translation.GetTranslatedMessage("DORBEFEN_GRDocNo"),
                                         Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"),
                                         Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_QCTNo"),
                                         Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_DESCRIPTION_FIELD"),
                                         Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"),
                                         Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_UNIT_OF_MEASURE_FIELD"),
                                         Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"),
                                         Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_WAREHOUSE_FIELD"),
                                         Translation.GetTranslatedMessage("DORBEFEN_PurchaseGoodsReturn_ComplaintDocNumColumnCaption"),
                                         Translation.GetTranslatedMessage("DORBEFEN_ProjectCode"),
                                         Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_SERIES_FIELD"),
                                         Translation.GetTranslatedMessage("DORBEFEN_GANTTChartMORDocNumer"),
                                         Translation.GetTranslatedMessage("DORBEFEN_InsCode"),
                                         Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_STATUS_FIELD"),
                                         Translation.GetTranslatedMessage("DORBEFEN_Created"),
                                         Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"),
                                         Translation.GetTranslatedMessage("DORBEFEN_OnHoldDate"),
                                         Translation.GetTranslatedMessage("DORBEFEN_WaitingNcmrDate"),
                                         Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"),
                                         Translation.GetTranslatedMessage("DORBEFEN_TestStatus"),
                                         Translation.GetTranslatedMessage("DORBEFEN_PassFailDate")
            };

            // This is turned off, so a single matching row is not taken automatically.
            DataSelectorForm.AutoCallWhenOneResult = false;

            // OpenForm comes last because it relies on every static field set above.
            DataSelectorForm.OpenForm(formUid, menuEvent.CurrentForm.TypeEx, "DORBEFEN_OpenQCT", true, string.Empty, 0);
        }

        /// <summary>
        /// Offers the test protocols that fit the goods receipt item and business partner,
        /// returning the choice under the menu key "DORBEFEN_CreateQCT".
        /// </summary>
        private void CreateQCTest(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This UID is the key for the quality control data and the owner of the selector.
            string formUid = menuEvent.CurrentForm.UniqueID;
            try
            {
                // If no quality control data is stored for this form UID, the click does nothing
                // and shows no message.
                if (!GoodsReceiptForm.QualityControlData.ContainsKey(formUid))
                    return;

                var qcData = GoodsReceiptForm.QualityControlData[formUid];

                // The existence check passes an empty business partner code; only the selector
                // query below filters by qcData.BpCode.
                if (TestProtocolExistsGoodReceipt(qcData.ItemCode, string.Empty))
                {
                    DataSelectorForm.FormUid = formUid;

                    // A protocol is listed when its item matches, U_TrsMnfGdsRcpt is 'Y', and its
                    // partner field is null, empty or equal to BpCode. Example: with BpCode C1, a
                    // protocol with no partner and one tied to C1 are listed, but one tied to C2
                    // is not. Both values have single quotes doubled, and null becomes an empty
                    // string.
                    DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.MSSQL ? "SELECT U_TestPrclCode, U_TestPrclName, U_ItemCode, U_RevCode, U_TemplateCode FROM [@DORBEFEN_OTCL] WHERE U_ItemCode = N'{0}' AND U_TrsMnfGdsRcpt= N'Y' AND (ISNULL(U_TrsPurGdsRcptPoBp, N'') = N'' OR U_TrsPurGdsRcptPoBp = N'{1}' )" :
                        "SELECT \"U_TestPrclCode\", \"U_TestPrclName\", \"U_ItemCode\", \"U_RevCode\", \"U_TemplateCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = n'{0}' AND \"U_TrsMnfGdsRcpt\" = n'Y' AND (IFNULL(\"U_TrsPurGdsRcptPoBp\", N'') = N'' OR \"U_TrsPurGdsRcptPoBp\"= N'{1}' )", (qcData.ItemCode ?? string.Empty).Replace("'", "''"), (qcData.BpCode ?? string.Empty).Replace("'", "''"));

                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_Title");

                    // Five captions match the five selected columns, in order.
                    DataSelectorForm.GridCaptions = new string[]
                    {
                                          Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolCode"),
                                          Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolName"),
                                          Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"),
                                          Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"),
                                          Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TemplateCode")
                    };

                    // With this off, even one matching protocol is shown for the user to pick.
                    DataSelectorForm.AutoCallWhenOneResult = false;

                    DataSelectorForm.OpenForm(formUid, menuEvent.CurrentForm.TypeEx, "DORBEFEN_CreateQCT", true, string.Empty, 0);
                }
                else
                {
                    // Shown when the existence check finds no protocol for the item; no selector
                    // opens.
                    StatusBarTools.DisplayMessage("DORBEFEN_GoodsReceiptPo_NoTestProtocolsAreAvailableForSelectedItemAndBusinessPartner");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the data lookup or a query, is registered and
                // displayed here instead of leaving the menu event.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public GoodsReceiptContextMenuEventHandler()
        {
        }
    }
}
