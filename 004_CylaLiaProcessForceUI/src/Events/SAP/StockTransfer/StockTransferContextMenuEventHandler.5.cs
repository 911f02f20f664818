/*
 * Handles the create-quality-control-test menu on stock transfer forms of type 940. It looks up
 * the item and business partner saved for the form at right-click time and checks that a test
 * protocol exists for the item. If one does, it opens a data selector listing the matching
 * protocols. The selector's query, title, captions and options are static members of
 * DataSelectorForm, so all of them must be assigned before OpenForm is called.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
    using System;

    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Queries.FastQueries;
    using CylaLia.ProcessForce.API.Queries.QualityControl;
    using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

    using SAPbouiCOM;

    [EnableEvent("940")]
    internal class StockTransferContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public StockTransferContextMenuEventHandler()
        {
        }

        /// <summary>
        /// Only this one menu UID is acted on; BubbleEvent is passed along but never changed here.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DORBEFEN_CreateQualityControlTest")
            {
                CreateQCTest(ref menuEvent, BubbleEvent);
            }
        }

        private void CreateQCTest(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            string formUid = menuEvent.CurrentForm.UniqueID;

            try
            {
                // The entry is written by StockTransferContextMenuInitializer on right-click. If
                // no entry exists for this form UID, the dictionary indexer throws and the catch
                // below reports the error.
                QualityControlTestTools.QcData qcData = StockTransferContextMenuInitializer.QualityControlData[formUid];

                // The existence check passes an empty business partner code, while the selector
                // query below filters on the saved one.
                if (TestProtocolExists(qcData.ItemCode, string.Empty))
                {
                    DataSelectorForm.FormUid = formUid;
                    // Builds one of two SQL dialects: bracketed names with ISNULL for MS SQL,
                    // quoted names with IFNULL for any other database type. Both list protocols
                    // for the item that are flagged for stock transfers and whose partner field is
                    // empty or equals the document's partner. Single quotes in the codes are
                    // doubled, so O'Neil becomes O''Neil, and null codes become empty strings.
                    DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MsSql ?
                        "SELECT U_TestPrclCode, U_TestPrclName, U_ItemCode, U_RevCode, U_TemplateCode FROM [@DORBEFEN_OTCL] WHERE U_ItemCode = N'{0}' AND U_StockTrans= N'Y' AND (ISNULL(U_TrsPurGdsRcptPoBp, N'') = N'' OR U_TrsPurGdsRcptPoBp = N'{1}' )" :
                        "SELECT \"U_TestPrclCode\", \"U_TestPrclName\", \"U_ItemCode\", \"U_RevCode\", \"U_TemplateCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = n'{0}' AND \"U_StockTrans\" = n'Y' AND (IFNULL(\"U_TrsPurGdsRcptPoBp\", N'') = N'' OR \"U_TrsPurGdsRcptPoBp\"= N'{1}' )",
                        (qcData.ItemCode ?? string.Empty).Replace("'", "''"), (qcData.BpCode ?? string.Empty).Replace("'", "''"));
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_Title");
                    DataSelectorForm.GridCaptions = new string[] {Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolCode"),
                                                                  Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolName"),
                                                                  Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"),
                                                                  Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"),
                                                                  Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TemplateCode")};
                    // The selector is shown even when the query returns a single row.
                    DataSelectorForm.AutoCallWhenOneResult = false;
                    DataSelectorForm.OpenForm(formUid, menuEvent.CurrentForm.TypeEx, "DORBEFEN_CreateQCT", true, "", 0);
                }
                else
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_GoodsReceiptPo_NoTestProtocolsAreAvailableForSelectedItemAndBusinessPartner");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Returns true when the query yields at least one record; the using block disposes the
        /// recordset either way.
        /// </summary>
        private bool TestProtocolExists(string itemCode, string bpCode)
        {
            using (var rs = new QualityControlBaseQueries().TestProtocolExistsStockTransfer("", itemCode, bpCode))
            {
                if (rs.RecordCount > 0)
                    return true;
            }

            return false;
        }
    }
}
