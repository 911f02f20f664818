/*
 * Opens a pick list of QC test protocols for the item on a document line chosen from a context
 * menu, then turns the chosen protocol into a new QC test or QC test pool form.
 * OpenListOfTestProtocols maps the transaction type to the document's data sources and columns. It
 * reads item, revision, operation, partner, DocEntry and batch or serial from the form, stores
 * them as QcData in a shared dictionary keyed by the form's UniqueID, and opens DataSelectorForm.
 * CreateQCTestOrPool receives the selection with that same form UID and reads the stored QcData
 * back, so the entry must be written before it runs.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// Otwarcie listy test protocols
        /// </summary>
        internal static void OpenListOfTestProtocols(ref PMenuEvent menuEvent, ref Dictionary<string, QcData> QualityControlData, string transactionType)
        {
            // Only a form in OK mode goes on; in any other mode the method returns without a
            // message.
            var form = menuEvent.CurrentForm;
            if (form.Mode != BoFormMode.fm_OK_MODE) return;
            int index = -1;
            // The line number is the text after the last '|' of the menu UID, e.g. "…|3" gives 3;
            // without a '|' the whole UID is parsed, and a non-numeric suffix leaves index 0
            // because TryParse writes 0 on failure.
            Int32.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out index);
            // MNFG and BT take all values from the header, so they work without a chosen line;
            // every other type needs a positive line number.
            if (index <= 0 && !new[] { "MNFG", "BT" }.Contains(transactionType))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_QualityControl_SelectItemToQCTest");
                return;
            }
            var headerTableName = "";
            var rowTableName = "";
            var itemCodeColumn = "";
            var revisionCodeColumn = "";
            var operationCodeColumn = "";
            var batchNumberColumn = "";
            var bpCodeColumn = "";
            var testProtocolColumn = "";
            var testProtocolBpColumn = "";
            // When this stays true the header DocEntry is read and must be non-zero; BT and ST
            // clear it. disableQCPool is set only for ST and later keeps CreateQCTestOrPool from
            // making a pool, and isTransactionPurchase is set only for PR and goes to the protocol
            // queries.
            bool FilterConfigurationPoolByBP = true;
            bool disableQCPool = false;
            bool isTransactionPurchase = false;
            // Each case names the header and optional row data source, the columns to read and the
            // protocol columns passed to the queries; a type not listed leaves headerTableName
            // empty and ends the method at the check below.
            switch (transactionType)
            {
                case "PG":
                    headerTableName = "OPDN";
                    rowTableName = "PDN1";
                    itemCodeColumn = "ItemCode";
                    revisionCodeColumn = "U_Revision";
                    bpCodeColumn = "CardCode";
                    testProtocolColumn = "U_TrsPurGdsRcptPo";
                    testProtocolBpColumn = "U_TrsPurGdsRcptPoBp";
                    break;
                case "GR":
                    headerTableName = "OIGN";
                    rowTableName = "IGN1";
                    itemCodeColumn = "ItemCode";
                    revisionCodeColumn = "U_Revision";
                    testProtocolColumn = "U_TrsMnfGdsRcpt";
                    break;
                case "PR":
                    headerTableName = "@DORBEFEN_OPRE";
                    rowTableName = "@DORBEFEN_PRE1";
                    itemCodeColumn = "U_ItemCode";
                    revisionCodeColumn = "U_RevisionCode";
                    bpCodeColumn = "U_BPCode";
                    testProtocolColumn = "U_TrsMnfPickRcpt";
                    testProtocolBpColumn = "U_TrsMnfPickRcptBp";
                    isTransactionPurchase = true;
                    break;
                case "IT":
                    headerTableName = "OWTR";
                    rowTableName = "WTR1";
                    itemCodeColumn = "ItemCode";
                    testProtocolColumn = "U_StockTrans";
                    break;
                case "BT":
                    headerTableName = "@DORBEFEN_OABT";
                    itemCodeColumn = "U_ItemCode";
                    revisionCodeColumn = "U_Revision";
                    batchNumberColumn = "U_DistNumber";
                    testProtocolColumn = "U_TrsInvBtchReTest";
                    FilterConfigurationPoolByBP = false;
                    break;
                case "ST":
                    headerTableName = "OSRN";
                    itemCodeColumn = "ItemCode";
                    revisionCodeColumn = "U_Revision";
                    batchNumberColumn = "SysNumber";
                    testProtocolColumn = "U_TrsInvSnReTest";
                    FilterConfigurationPoolByBP = false;
                    disableQCPool = true;
                    break;
                case "MNFG":
                    // MNFG and MNRM are rewritten to "MN", and that value, not the menu's type, is
                    // stored in QcData and later written to U_TransType.
                    transactionType = "MN";
                    headerTableName = "@DORBEFEN_OMOR";
                    itemCodeColumn = "U_ItemCode";
                    revisionCodeColumn = "U_Revision";
                    bpCodeColumn = "U_SubcontractorCode";
                    testProtocolColumn = "U_TrsMnfOrder";
                    break;
                case "MO":
                    headerTableName = "@DORBEFEN_OMOR";
                    rowTableName = "@DORBEFEN_MOR12";
                    itemCodeColumn = "U_ItemCode";
                    revisionCodeColumn = "U_Revision";
                    bpCodeColumn = "U_SubcontractorCode";
                    operationCodeColumn = "U_OprCode";
                    testProtocolColumn = "U_TrsMnfOrder";
                    break;
                case "MNRM":
                    transactionType = "MN";
                    headerTableName = "@DORBEFEN_OMOR";
                    rowTableName = "@DORBEFEN_MOR3";
                    itemCodeColumn = "U_ItemCode";
                    revisionCodeColumn = "U_Revision";
                    bpCodeColumn = "U_SubcontractorCode";
                    testProtocolColumn = "U_TrsMnfOrder";
                    break;
            }
            if (string.IsNullOrWhiteSpace(headerTableName)) return;
            var dataSources = form.DataSources;
            var dbdataSources = dataSources.DBDataSources;
            var headerDb = dbdataSources.Item(headerTableName);
            // Types without a row table read every value from the header.
            var rowDb = string.IsNullOrWhiteSpace(rowTableName) ? null : dbdataSources.Item(rowTableName);
            var itemCode = "";
            var revisionCode = "";
            var operationCode = "";
            var bpCode = "";
            var itemManageType = "";
            var docEntry = 0;
            object batchSerialNumbers = null;
            var db = rowDb == null ? headerDb : rowDb;
            // The menu number counts from 1 and data source rows from 0, so index 3 reads row 2;
            // header-only types always read row 0.
            var indxForRowDb = rowDb == null ? 0 : index - 1;
            // There is no catch here, so an exception such as Int32.Parse failing on DocEntry
            // reaches the caller, after the finally block has released the data sources.
            try
            {
                if (FilterConfigurationPoolByBP)
                    docEntry = Int32.Parse(headerDb.GetValue("DocEntry", 0).TrimEnd());

                if (!string.IsNullOrEmpty(bpCodeColumn))
                    bpCode = (transactionType == "PR" ? rowDb : headerDb).GetValue(bpCodeColumn, 0).TrimEnd();
                if (!string.IsNullOrEmpty(operationCodeColumn))
                    operationCode = db.GetValue(operationCodeColumn, indxForRowDb).TrimEnd();
                // Only MO sets an operation column; its item and revision then come from the order
                // header, and itemManageType stays empty, so no batches or serials are attached to
                // its QcData.
                if (!string.IsNullOrEmpty(operationCodeColumn))
                {
                    if (!string.IsNullOrEmpty(itemCodeColumn))
                        itemCode = headerDb.GetValue(itemCodeColumn, 0).TrimEnd();
                    if (!string.IsNullOrEmpty(revisionCodeColumn))
                        revisionCode = headerDb.GetValue(revisionCodeColumn, 0).TrimEnd();
                }
                else if (!string.IsNullOrEmpty(itemCodeColumn))
                {
                    // The item comes from the chosen line, or from header row 0 for header-only
                    // types, and its manage type decides below whether a batch ("B") or serial
                    // ("S") is read.
                    itemCode = db.GetValue(itemCodeColumn, indxForRowDb).TrimEnd();
                    if (!string.IsNullOrEmpty(revisionCodeColumn))
                        revisionCode = db.GetValue(revisionCodeColumn, 0).TrimEnd();
                    itemManageType = ItemUtils.GetItemManageType("", itemCode);
                }

                // Only BT and ST set a batch column, and both are header-only; a blank batch or a
                // serial that does not parse as an integer leaves batchSerialNumbers null, so the
                // lookup below is used instead.
                if (!string.IsNullOrEmpty(batchNumberColumn))
                {
                    var bathcOrSerialNo = db.GetValue(batchNumberColumn, indxForRowDb).TrimEnd();
                    switch (itemManageType)
                    {
                        case "B":
                            if (string.IsNullOrEmpty(bathcOrSerialNo)) break;
                            batchSerialNumbers = new List<string>() { bathcOrSerialNo };
                            break;
                        case "S":
                            Int32 serialNo = 0;
                            if (Int32.TryParse(bathcOrSerialNo, out serialNo))
                                batchSerialNumbers = new List<Int32>() { serialNo };
                            break;
                    }
                }
            }
            finally
            {
                // The COM wrappers of the data sources are released whether reading succeeded or
                // threw.
                Memory.ReleaseComObject(db, rowDb, headerDb, dbdataSources, dataSources);
            }

            // Returns silently when a DocEntry is required but is 0, or when neither an item nor
            // an operation code was found.
            if ((FilterConfigurationPoolByBP && docEntry == 0)
                || (string.IsNullOrWhiteSpace(itemCode) && string.IsNullOrWhiteSpace(operationCode))) return;
            try
            {
                var currRow = RightClickMenuInfo.Instance.Row;
                var qcData = new QcData()
                {
                    TransactionType = transactionType,
                    ItemCode = itemCode,
                    RevisionCode = revisionCode,
                    OperationCode = operationCode,
                    BpCode = bpCode,
                    DocEntry = docEntry,
                    DisableQCPool = disableQCPool,
                    Origin = CylaLia.ProcessForce.API.Enumerators.QCTestOrigin.Automatically
                };
                // When nothing was read from the form, GetBatchSerialData supplies the list; it is
                // stored only on the field matching the manage type, and an "as" cast to the other
                // list type yields null.
                var batchSerialData = batchSerialNumbers is null ? GetBatchSerialData(itemCode, itemManageType, docEntry, transactionType) : batchSerialNumbers;
                if (batchSerialData != null)
                {
                    if (itemManageType == "S")
                    {
                        qcData.SerialNo = batchSerialData as List<Int32>;
                    }
                    else if (itemManageType == "B")
                    {
                        qcData.Batches = batchSerialData as List<string>;
                    }
                }
                // There is one entry per form UniqueID, so opening the list again replaces the
                // earlier data for that form.
                if (QualityControlData.ContainsKey(form.UniqueID))
                {
                    QualityControlData[form.UniqueID] = qcData;
                }
                else
                {
                    QualityControlData.Add(form.UniqueID, qcData);
                }
                // The entry was just stored, so this lookup finds it and data is the same object
                // as qcData.
                if (QualityControlData.TryGetValue(form.UniqueID, out QcData data))
                {
                    // The selector opens only when at least one protocol matches item, revision,
                    // operation and partner; otherwise a status bar message is shown instead.
                    var result = TestProtocolExists(data.ItemCode, data.RevisionCode, data.OperationCode, testProtocolColumn, testProtocolBpColumn, data.BpCode, isTransactionPurchase);
                    if (result)
                    {

                        var dataTable = Query.QualityControlQueries.QualityControlTestProtocols(data.ItemCode, data.RevisionCode, data.OperationCode, testProtocolColumn, testProtocolBpColumn, data.BpCode, isTransactionPurchase);
                        // DataSelectorForm is set up through static properties that OpenForm uses,
                        // so they are assigned first; FormUid matches the key under which QcData
                        // was stored.
                        DataSelectorForm.FormUid = form.UniqueID;
                        DataSelectorForm.DataTable = dataTable;
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_Title");
                        // Visibility and captions are given per grid column in the same order,
                        // seven entries each, with the first column hidden.
                        DataSelectorForm.GridVisibles = new[]
                            {
                                false, true, true, true, true, true, true
                            };
                        DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_DORBEFEN_GoodsReceiptPo_QCTestType"),
                                Translation.GetTranslatedMessage("DORBEFEN_DORBEFEN_GoodsReceiptPo_QCTestType"),
                                Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolCode"),
                                Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolName"),
                                Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"),
                                Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"),
                                Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TemplateCode")
                            };
                        DataSelectorForm.AutoCallWhenOneResult = false;
                        // "DORBEFEN_CreateQCT" is passed as the action key together with the
                        // calling form's UID and type.
                        DataSelectorForm.OpenForm(form.UniqueID, menuEvent.CurrentForm.TypeEx, "DORBEFEN_CreateQCT", true, "", 0);
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_GoodsReceiptPo_NoTestProtocolsAreAvailableForSelectedItemAndBusinessPartner");
                    }

                }

            }
            catch (Exception ex)
            {
                // Errors from building QcData, querying or opening the selector are registered and
                // shown, not rethrown.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Uses the first selected row of the selector result and the QcData stored under FormUID;
        /// if no entry exists, the dictionary indexer throws KeyNotFoundException, which the catch
        /// below registers and shows.
        /// </summary>
        internal static void CreateQCTestOrPool(DataSelectotEventArgs evargs, string FormUID, Dictionary<string, QcData> QualityControlData)
        {
            Form form = null;
            var values = evargs.Values;
            try
            {
                // With no selected row nothing is created, but the finally block still disposes
                // the selector.
                if (values.Count > 0 && values[values.Keys[0]].Count > 0)
                {


                    var qcData = QualityControlData[FormUID];



                    // A pool is considered only when pools are not disabled (ST) and the
                    // protocol's U_FrqCreatePool is "Y"; then CanGeneratePool decides: 1 opens a
                    // pool form, 0 a test form, and any other value opens neither.
                    var createPool = (!qcData.DisableQCPool && values[values.Keys[0]]["U_FrqCreatePool"].ToString() == "Y") ? (int)CanGeneratePool() : 0;
                    var troCode = (String)values[values.Keys[0]]["U_TestPrclCode"];
                    if (createPool == 1)
                    {
                        // The new form stays frozen while fields are filled; the finally block
                        // unfreezes it.
                        form = FormDispatcher.Dispatch("DORBEFEN_QCPool").LoadForm(null);
                        form.Freeze(true);
                        var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.TestCodeset) as API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool;
                        doc.LoadFromForm(form);
                        doc.U_TestProtocolNo = troCode;
                        doc.U_TransType = qcData.TransactionType;
                        doc.U_BpCode = qcData.BpCode;
                        // The source document's DocEntry goes into U_MnfOrder for every
                        // transaction type, not only manufacturing orders.
                        doc.U_MnfOrder = qcData.DocEntry;
                        doc.U_MnfOprCode = qcData.OperationCode;
                        doc.U_Origin = API.Enumerators.DatabaseValueAttribute.Of(qcData.Origin);
                        // For BT the pool takes only the first batch; FirstOrDefault gives null on
                        // an empty list.
                        if(doc.U_TransType=="BT")
                        {
                            doc.U_BatchNumber = qcData.Batches.FirstOrDefault();
                        }
                        doc.LoadToFormAfterLoad(form);
                        API.UI.Tools.FormTools.SetControlsOnQCTestPoolForm(form, doc);
                    }
                    if (createPool == 0)
                    {
                        form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm(null);
                        form.Freeze(true);
                        var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.TestCode) as API.Documents.QualityControl.Test.QualityControlTest2.IQualityControlTest2;
                        doc.LoadFromForm(form);
                        doc.U_TestProtocolNo = troCode;
                        doc.U_TransType = qcData.TransactionType;
                        doc.U_BpCode = qcData.BpCode;
                        doc.U_MnfOrder = qcData.DocEntry;
                        doc.U_MnfOprCode = qcData.OperationCode;
                        doc.U_Origin = API.Enumerators.DatabaseValueAttribute.Of(qcData.Origin);
                        // The line's item (with its name, as the screen's item pick gives it) and revision.
                        doc.U_ItemCode = qcData.ItemCode;
                        doc.U_ItemName = ItemUtils.GetItemName("", qcData.ItemCode);
                        doc.U_RevCode = qcData.RevisionCode;
                        // Each batch, and below each serial number, becomes one document line,
                        // filled in list order so line i holds entry i.
                        for (var i = 0; i < qcData.Batches.Count; i++)
                        {
                            doc.Batches.SetCurrentLine(i);
                            doc.Batches.U_Batch = qcData.Batches[i];
                            doc.Batches.Add();
                        }
                        // Serial details are fetched once for all stored system numbers, then
                        // matched per line by SystemNumber to fill batch id, internal and supplier
                        // serial.
                        var serialNumbers = API.Documents.QualityControl.QualityControlTools.GetSerialNumbersData("", qcData.ItemCode, qcData.SerialNo);
                        for (var i = 0; i < qcData.SerialNo.Count; i++)
                        {
                            doc.SerialNumbers.SetCurrentLine(i);
                            doc.SerialNumbers.U_SysNumber = qcData.SerialNo[i];
                            var serialNoData = (serialNumbers.Where(x => x.SystemNumber == qcData.SerialNo[i]).FirstOrDefault());
                            doc.SerialNumbers.U_BatchId = serialNoData.BatchId;
                            doc.SerialNumbers.U_IntrSerial = serialNoData.InternalNumber;
                            doc.SerialNumbers.U_SuppSerial = serialNoData.SupplementalNumber;
                            doc.SerialNumbers.Add();
                        }
                        doc.LoadToFormAfterLoad(form);
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The selector and its holder are disposed whatever the outcome, and the form is
                // unfrozen only if one was loaded.
                DataSelectorForm.Dispose();
                DataSelectorHolder.Dispose();
                form?.Freeze(false);
            }
        }
    }
}
