/*
 * Quality-control helpers for transaction forms. One checks, through a query, whether any QC test
 * is recorded for an item, document and transaction type. The other opens a data selector listing
 * the existing QC tests for the document or line behind a menu event. That path maps a
 * transaction-type code to the form's header table and optional line table, then reads item,
 * revision, operation, DocEntry or system number from them. It releases the COM data source
 * objects, queries matching test and pool documents, and assigns the result table, title, column
 * visibility and captions to static DataSelectorForm members before calling OpenForm, so those
 * settings are shared and overwritten by each call.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;
using System;
using PostSharp.Patterns.Diagnostics.Backends.Universal;
using ApplicationException = System.ApplicationException;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    using Translations = CylaLia.Core.Translations;
    [Log(AttributePriority = 2)]

    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// Passes an empty first argument and the serial system number, which defaults to 0.
        /// Returns true when the recordset has at least one row: RecordCount 2 gives true, 0 gives
        /// false.
        /// </summary>
        internal static bool QCTestExistsForTransactionType(string itemCode, int docEntry,string transType, int serialSysNumber = 0)

        {
            return new QualityControlBaseQueries().QCTestExistsForTransactionType("", itemCode, docEntry, transType, serialSysNumber).RecordCount > 0;            
        }

        /// <summary>
        /// menuEvent supplies the open form and a MenuUID whose text after the last '|' is read as
        /// a number. The method returns without showing anything for an unrecognised transaction
        /// type or when no usable key values are found.
        /// </summary>
        internal static void OpenListOfExistingQCTests(ref PMenuEvent menuEvent, string transactionType)
        {
            try
            {
                var form = menuEvent.CurrentForm;
                var transactionDocEntry = -1;
                // TryParse overwrites the -1 even on failure, leaving 0, and without any '|'
                // LastIndexOf gives -1, so the whole MenuUID is parsed. For types with a line
                // table this number is a 1-based row: a MenuUID ending in '|3' selects row index
                // 2.
                int.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out transactionDocEntry);
                string mainTable = "";
                string detailTable = "";
                string itemCodeValue = "";
                string revCodeValue = "";
                string oprCodeValue = "";
                string cardCodeValue = "";
                var directTransactionType = true;
                // Starts as just the requested type; some cases below replace or extend it before
                // it filters the test query.
                var listOfTransactionTypes = new List<string>() { transactionType };
                // Each case names the header table, the optional line table and the fields that
                // hold item, revision, operation or system number; an empty field name means that
                // value is not read.
                switch (transactionType)
                {
                    case "PG":
                        mainTable = "OPDN";
                        detailTable = "PDN1";
                        itemCodeValue = "ItemCode";
                        break;
                    case "GR":
                        mainTable = "OIGN";
                        detailTable = "IGN1";
                        itemCodeValue = "ItemCode";
                        break;
                    case "PR":
                        mainTable = "@DORBEFEN_OPRE";
                        detailTable = "@DORBEFEN_PRE1";
                        itemCodeValue = "U_ItemCode";
                        break;
                    case "IT":
                        mainTable = "OWTR";
                        detailTable = "WTR1";
                        itemCodeValue = "ItemCode";
                        break;
                    // Serial numbers are keyed by the header's SysNumber instead of a DocEntry,
                    // and the type list is left empty.
                    case "ST":
                        mainTable = "OSRN";
                        itemCodeValue = "ItemCode";
                        cardCodeValue = "SysNumber";
                        directTransactionType = false;
                        listOfTransactionTypes.Clear();
                        break;
                    // Queries both MN and MO types but names no item field, so itemCode stays
                    // empty; the later guard lets MN through anyway.
                    case "MN":
                        listOfTransactionTypes.Add("MO");
                        mainTable = "@DORBEFEN_OMOR";
                        break;
                    // Looked up as MN tests only, with item and revision taken from the header's
                    // first row.
                    case "MNFG":
                        listOfTransactionTypes.Clear();
                        listOfTransactionTypes.Add("MN");
                        mainTable = "@DORBEFEN_OMOR";
                        itemCodeValue = "U_ItemCode";
                        revCodeValue = "U_Revision";
                        break;
                    // The only case with an operation field: the operation comes from the selected
                    // MOR12 line while the item code comes from the header.
                    case "MO":
                        mainTable = "@DORBEFEN_OMOR";
                        detailTable = "@DORBEFEN_MOR12";
                        itemCodeValue = "U_ItemCode";
                        oprCodeValue = "U_OprCode";
                        break;
                    // Also looked up as MN tests only, but item and revision come from the
                    // selected MOR3 line.
                    case "MNRM":
                        listOfTransactionTypes.Clear();
                        listOfTransactionTypes.Add("MN");
                        mainTable = "@DORBEFEN_OMOR";
                        detailTable = "@DORBEFEN_MOR3";
                        itemCodeValue = "U_ItemCode";
                        revCodeValue = "U_Revision";
                        break;
                }

                // Unknown transaction types leave mainTable empty and end here without opening
                // anything.
                if (string.IsNullOrWhiteSpace(mainTable))
                    return;


                var ds = form.DataSources;
                var dbDs = ds.DBDataSources;
                var dsMain = dbDs.Item(mainTable);
                var dsDetail = string.IsNullOrWhiteSpace(detailTable) ? null : dbDs.Item(detailTable);
                var itemCode = "";
                var revCode = "";
                var operationCode = "";
                var transactionDocEntryLocal = 0;
                var cardCodeValueLocal = 0;
                // Without a line table, values come from the header's row 0; with one, they come
                // from the row chosen by the MenuUID number.
                var valueCollectingDS = dsDetail == null ? dsMain : dsDetail;
                var lineIndex = dsDetail == null ? 0 : transactionDocEntry - 1;
                try
                {
                    // This branch reads the item code from dsMain row 0 rather than from the line
                    // row, so MO uses the header item.
                    if (!string.IsNullOrEmpty(oprCodeValue))
                    {
                        operationCode = valueCollectingDS.GetValue(oprCodeValue, lineIndex).TrimEnd();
                        itemCode = dsMain.GetValue(itemCodeValue, 0).TrimEnd();
                    }
                    else if (!string.IsNullOrEmpty(itemCodeValue))
                    {
                        itemCode = valueCollectingDS.GetValue(itemCodeValue, lineIndex).TrimEnd();

                    }

                    if (!string.IsNullOrEmpty(revCodeValue))
                    {
                        revCode = valueCollectingDS.GetValue(revCodeValue, lineIndex).TrimEnd();
                    }

                    if (directTransactionType)
                    {
                        // Skipped only for ST. int.Parse throws on a blank or non-numeric
                        // DocEntry, and that exception passes through the finally and the outer
                        // rethrow.
                        transactionDocEntryLocal = int.Parse(dsMain.GetValue("DocEntry", 0).TrimEnd());

                    }

                    if (!string.IsNullOrEmpty(cardCodeValue))
                    {
                        // Set only for ST, where the header's SysNumber replaces DocEntry as the
                        // key.
                        cardCodeValueLocal = int.Parse(dsMain.GetValue(cardCodeValue, 0).TrimEnd());

                    }
                }
                finally
                {
                    // Runs even when a read or parse throws, so the data source COM references are
                    // released either way; only the extracted strings and ints are used after this
                    // point.
                    Memory.ReleaseComObject(valueCollectingDS, dsMain, dbDs, ds);
                }


                // && binds tighter than ||, so this stops when a DocEntry-keyed type read DocEntry
                // 0, or when item and operation are both blank for any type other than MN. For
                // example, MN with DocEntry 15 and no item proceeds, while ST with a blank item
                // stops.
                if (directTransactionType && transactionDocEntryLocal == 0 || (string.IsNullOrWhiteSpace(itemCode) && string.IsNullOrWhiteSpace(operationCode) && transactionType != "MN"))
                    return;

                var uniqueFormId = form.UniqueID;
                // All extracted values go to the query together with the type list; values a case
                // did not read stay as empty strings or 0.
                var viewTable = QualityControlQueries.QualityControlTestAndPoolDocuments(itemCode, revCode, operationCode, transactionDocEntryLocal, listOfTransactionTypes, cardCodeValueLocal);
                // These are static members, so each call replaces the settings left by the
                // previous call; all are assigned before OpenForm below.
                DataSelectorForm.FormUid = uniqueFormId;
                DataSelectorForm.DataTable = viewTable;
                DataSelectorForm.Title = Translations.Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_QCTestsDataSelector_Title");
                // Twenty-five flags, matched by position to the view table's columns; only the
                // type code (2nd) and the protocol DocEntry (14th) are hidden.
                DataSelectorForm.GridVisibles = new bool[] {
                                                        true,//transaction Doc Entry ,
                                                        false,//transactionTypeCode
                                                        true,//transaction Type Name
                                                        true,//DocNum
                                                            true,//operation
                                                            true,//qcTestProtocolNo
                                                            true,//itemName
                                                            true,//itemCode
                                                            true,//UoM column
                                                            true,//revCode
                                                            true,//warehouse
                                                            true,//complaintDocNumber
                                                            true,//projectCode
                                                            false,//qcTestProtocolDocEntry
                                                            true,//qcTestProtocolSerie
                                                            true,//mordocnumber
                                                            true,//InspCode
                                                            true,//Status
                                                            true,//Created                                                
                                                            true,//MOR_OperStatusST
                                                            true,//OnHoldDate
                                                            true,//WaitingNcmrDate
                                                            true,//ManufacturingOrderStatus
                                                            true,//TestStatus
                                                            true//PassFailDate
};//early set VIsible state for DataSelector grid columns
                // Also 25 entries in the same column order as the flags; the first two use the
                // same message key, and the second belongs to the hidden type-code column.
                DataSelectorForm.GridCaptions = new[] {

                        Translations.Translation.GetTranslatedMessage("DORBEFEN_DORBEFEN_GoodsReceiptPo_QCTestType"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_DORBEFEN_GoodsReceiptPo_QCTestType"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_TransactionType"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_QCTPNo"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_DESCRIPTION_FIELD"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_UNIT_OF_MEASURE_FIELD"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_WAREHOUSE_FIELD"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_PurchaseGoodsReturn_ComplaintDocNumColumnCaption"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_ProjectCode"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_DOC_ENTRY_FIELD"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_SERIES_FIELD"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartMORDocNumer"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_InsCode"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_STATUS_FIELD"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_Created"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_OnHoldDate"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_WaitingNcmrDate"),
                                        Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_TestStatus"),
                                        Translations.Translation.GetTranslatedMessage("DORBEFEN_PassFailDate")

                    };//names

                // Assigned on every call because, being static, it would otherwise keep whatever
                // an earlier caller set.
                DataSelectorForm.AutoCallWhenOneResult = false;

                // Passes the calling form's UniqueID and TypeEx together with the fixed key
                // DORBEFEN_OpenQCT.
                DataSelectorForm.OpenForm(uniqueFormId, menuEvent.CurrentForm.TypeEx
                                , "DORBEFEN_OpenQCT", true, "");
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so callers see the real failure,
                // such as a FormatException from int.Parse.
                throw;
            }
        }
    }
}
