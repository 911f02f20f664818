using System;
using CylaLia.Core.DI.Database;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Queries;
using SAPbouiCOM;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    /// <summary>
    /// What the quality control screens share about a tested item's stock: the look-up of a tested
    /// batch's details, and for moving the stock the kind of document a transfer makes, its
    /// direction, whether the whole tested quantity or a part moves, and how the item's stock is
    /// managed (batches, serial numbers or neither).
    /// </summary>
    public static partial class QualityControlTools
    {
        /// <summary>
        /// The code of the additional batch details record of the item's batch (the batch number
        /// as the user sees it); null when the batch has none.
        /// </summary>
        public static string GetAdditionalBatchDetailsCode(string token, string itemCode, string batch)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OABT\" WHERE \"U_ItemCode\" = @p0 AND \"U_DistNumber\" = @p1", itemCode, batch);
                return rs.RecordCount == 0 ? null : Convert.ToString(rs.Fields.Item("Code").Value);
            }
        }

        /// <summary>
        /// The document a transfer of tested stock makes; the QC test screen names the request Transfer, the
        /// transfer selector Production.
        /// </summary>
        public enum DocumentType
        {
            /// <summary>A stock transfer.</summary>
            StockTaking,
            /// <summary>An inventory transfer request.</summary>
            Transfer,
            /// <summary>An inventory transfer request (production).</summary>
            Production = Transfer,
            ST,
            TR,
        }

        /// <summary>
        /// Whether the stock goes to the quality control warehouse or comes back from it; the QC test screen
        /// names them ToQCWarehouse and FromQCWarehouse, the transfer selector Sent and Received.
        /// </summary>
        public enum TransferDirection
        {
            ToQCWarehouse,
            FromQCWarehouse,
            Sent = ToQCWarehouse,
            Received = FromQCWarehouse,
            SOURCE,
            DESTINATION,
        }

        /// <summary>Whether the whole tested quantity moves or a single part of it.</summary>
        public enum TransferType
        {
            Full,
            Single,
            Manufacturing,
            SIMPLE,
            MANUFACTURING,
        }

        /// <summary>How the tested item's stock is managed, and what the user chose of it.</summary>
        public enum ManageType
        {
            None,
            Item,
            Batch,
            Serial,
            SerialAndBatch,
            ByBatches,
            BySerialNumbers,
            NoSpecificSelection,
            BatchItemNotSelected,
            SerialItemNotSelected,
            EmptyBatchStockListError,
            EmptySerialStockListError,
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    public static partial class QualityControlTools
    {
        /// <summary>The key (Code) of the wordbook entry with the word code given.</summary>
        public static string GetWordTableCode(string token, string wordCode)
        {
            return global::CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetWordCode(token, wordCode);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    /// <summary>One serial number of an item (OSRN): its system number and its three numbers.</summary>
    public class SerialNumberData
    {
        public int SystemNumber { get; set; }
        public string InternalNumber { get; set; }
        public string SupplementalNumber { get; set; }
        public string BatchId { get; set; }
    }

    public static partial class QualityControlTools
    {
        /// <summary>
        /// The item's serial numbers: system number, internal serial (DistNumber), manufacturer's
        /// serial (MnfSerial) and lot (LotNumber), by system number.
        /// </summary>
        public static List<SerialNumberData> GetSerialNumbersData(string token, string itemCode)
        {
            var list = new List<SerialNumberData>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"SysNumber\", \"DistNumber\", \"MnfSerial\", \"LotNumber\" FROM \"OSRN\" WHERE \"ItemCode\" = @p0 ORDER BY \"SysNumber\"", itemCode);
                while (!rs.EoF)
                {
                    list.Add(new SerialNumberData
                    {
                        SystemNumber = Convert.ToInt32(rs.Fields.Item("SysNumber").Value),
                        InternalNumber = Convert.ToString(rs.Fields.Item("DistNumber").Value),
                        SupplementalNumber = Convert.ToString(rs.Fields.Item("MnfSerial").Value),
                        BatchId = Convert.ToString(rs.Fields.Item("LotNumber").Value)
                    });
                    rs.MoveNext();
                }
            }
            return list;
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    public static partial class QualityControlTools
    {
        /// <summary>
        /// The absolute entry (OSRN) of the item's serial number with the system number given, the key
        /// the client's serial number details screen opens; 0 when there is none.
        /// </summary>
        public static int GetSerialAbsEntryCode(string token, string itemCode, int sysNumber)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"AbsEntry\" FROM \"OSRN\" WHERE \"ItemCode\" = @p0 AND \"SysNumber\" = @p1", itemCode, sysNumber);
                return rs.RecordCount == 0 ? 0 : Convert.ToInt32(rs.Fields.Item("AbsEntry").Value);
            }
        }

        /// <summary>
        /// The batches (their numbers), lots (lot number with its batch number) and serial numbers
        /// (their system numbers) of the tested item that a QC transaction document moved.
        /// </summary>
        public class QcBatchSerialLotData
        {
            public List<string> Batches { get; } = new List<string>();
            public List<Tuple<string, string>> Lots { get; } = new List<Tuple<string, string>>();
            public List<int> SerialsIDs { get; } = new List<int>();
        }

        /// <summary>
        /// The batches and serial numbers of the item that the transaction document (its entry and
        /// the object type of its transaction type) moved, as the inventory transaction log records
        /// them (OITL by document type and entry, ITL1 with OBTN / OSRN), the batches in number order; the batch
        /// number, when given, keeps that batch only. The lots are those batches' lot numbers
        /// (OBTN.LotNumber, when set). A document type that is not a client object type (the
        /// manufacturing order, the pick receipt) is not in that log: no batches or serial numbers.
        /// </summary>
        public static QcBatchSerialLotData GetBatchLotSerialData(string token, string itemCode, int docEntry, string batchNumber, QCTestDocumentsGenerator.DocumentProperties document)
        {
            var data = new QcBatchSerialLotData();
            if (!int.TryParse(document?.DocumentType, out int docType))
                return data;
            const string moved = "FROM \"OITL\" L JOIN \"ITL1\" I ON I.\"LogEntry\" = L.\"LogEntry\" " +
                "WHERE L.\"DocType\" = @docType AND L.\"DocEntry\" = @docEntry AND L.\"ItemCode\" = @itemCode";
            var qm = new QueryManager();
            qm.CommandText = "SELECT DISTINCT B.\"DistNumber\", IFNULL(B.\"LotNumber\", '') " + moved.Replace(" WHERE ",
                " JOIN \"OBTN\" B ON B.\"ItemCode\" = I.\"ItemCode\" AND B.\"SysNumber\" = I.\"SysNumber\" WHERE ") +
                " AND (@batch = '' OR B.\"DistNumber\" = @batch) ORDER BY B.\"DistNumber\"";
            qm.AddParameter("docType", docType);
            qm.AddParameter("docEntry", docEntry);
            qm.AddParameter("itemCode", itemCode);
            qm.AddParameter("batch", batchNumber ?? string.Empty);
            using (var rs = qm.Execute(token))
            {
                while (!rs.EoF)
                {
                    string batch = Convert.ToString(rs.Fields.Item(0).Value);
                    string lot = Convert.ToString(rs.Fields.Item(1).Value);
                    data.Batches.Add(batch);
                    if (lot != string.Empty)
                        data.Lots.Add(Tuple.Create(lot, batch));
                    rs.MoveNext();
                }
            }
            using (var rs = Queries.ItemDetails.ItemDetailsBaseQuerties.GetDocumentNumbers(token, "OSRN", "SysNumber", docType, itemCode, docEntry))
            {
                while (!rs.EoF)
                {
                    data.SerialsIDs.Add(Convert.ToInt32(rs.Fields.Item(0).Value));
                    rs.MoveNext();
                }
            }
            return data;
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    public static partial class QualityControlTools
    {
        /// <summary>
        /// Fills the operation combo box of a test protocol with the operations of the bill of
        /// materials of the item revision (code, name), after an empty entry that leaves the
        /// operation unset; the callers clear the operation first, as it belongs to the item and
        /// revision before.
        /// </summary>
        public static void SetOperationComboBox(Form form, string comboBoxUid, string itemCode, string revCode)
        {
            ComboBox comboBox = form.Items.Item(comboBoxUid).Specific;
            UITools.ClearComboBox(comboBox, "", "");
            using (var recordSet = Query.TechnologyQueries.GetItemRevisionOperations("", itemCode, revCode))
            {
                for (var i = 0; i < recordSet.RecordCount; i++)
                {
                    comboBox.ValidValues.Add(recordSet.Fields.Item(0).Value, recordSet.Fields.Item(1).Value);
                    recordSet.MoveNext();
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    // Written from their callers: the test protocol screen's initializer (TestProtocolForm.SetControlsEnabled)
    // and its data handler's load step.
    public static partial class QualityControlTools
    {
        /// <summary>
        /// Enables the frequency tab's controls, the pool tab's controls and the transaction-count
        /// controls the caller lists (each list is named "to enable" by the caller).
        /// </summary>
        public static void SetTestAndPoolParametersTabControlsEnabled(Form form, List<string> testAndPoolParametersTabControls, List<string> poolTabControls, List<string> transactionsTabControls)
        {
            foreach (var uids in new[] { testAndPoolParametersTabControls, poolTabControls, transactionsTabControls })
                foreach (string uid in uids)
                    form.Items.Item(uid).Enabled = true;
        }

        /// <summary>
        /// Disables the transactions tab's controls the caller lists (business partner, operation, work
        /// order and serial number controls); the protocol's own transaction flags enable them again
        /// (FormTools.SetControlsOnQCTestProtocolForm, the item handler's check boxes).
        /// </summary>
        public static void SetTransactionsTabControlsEnabled(Form form, List<string> transactionsTabControlsToDisable)
        {
            foreach (string uid in transactionsTabControlsToDisable)
                form.Items.Item(uid).Enabled = false;
        }

        /// <summary>
        /// Fills the frequency's "refers to" combo box with the values the QC objects store in their
        /// refers-to fields (QualityControlTestPoolTools reads them): D (document) always, B (batch) and
        /// L (lot) when the item is managed by batches. The callers' last flag (true after an item
        /// pick, false after a load) is not read: nothing in the repo tells what it changes.
        /// </summary>
        public static void SetRefersToComboBox(Form form, string comboBoxUid, string itemCode, bool afterItemPick)
        {
            ComboBox comboBox = form.Items.Item(comboBoxUid).Specific;
            UITools.ClearComboBox(comboBox);
            comboBox.ValidValues.Add("D", "Document");
            using (var rs = new CTRecordset(string.Empty))
            {
                rs.DoQuery("SELECT \"ManBtchNum\" FROM \"OITM\" WHERE \"ItemCode\" = @p0", itemCode ?? string.Empty);
                if (rs.RecordCount > 0 && (string)rs.Fields.Item("ManBtchNum").Value == "Y")
                {
                    comboBox.ValidValues.Add("B", "Batch");
                    comboBox.ValidValues.Add("L", "Lot");
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    // Written from its caller: the QC test tools, which fill a new test's serial number lines.
    public static partial class QualityControlTools
    {
        /// <summary>The item's serial numbers (as GetSerialNumbersData) of the given system numbers.</summary>
        public static List<SerialNumberData> GetSerialNumbersData(string token, string itemCode, List<int> systemNumbers)
        {
            return GetSerialNumbersData(token, itemCode).Where(x => systemNumbers.Contains(x.SystemNumber)).ToList();
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    public static partial class QualityControlTools
    {
        /// <summary>The key (Code) of the inspector with the inspector code given (the multiple test results' inspector link).</summary>
        public static string GetInspectorTableCode(string token, string inspectorCode)
        {
            return global::CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OINS", "Code", "U_InsCode", inspectorCode);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    // Written from its caller: the QC test screen's transfers to and from the QC warehouse
    // (QualityControlTestEventHandler.ItemEvents, CreateTransfer, which its "You can also" entries call), which open
    // the batch selection when the test names its batches, and warn when a managed item's test names none;
    // the answers are those the transfer selector (InventoryTransferSelectorsManager) reads: Batch, Serial, Item.
    public static partial class QualityControlTools
    {
        public static ManageType GetItemManageType(IQualityControlTest2 qcTest)
        {
            bool batches, serials;
            using (var rs = new CTRecordset(qcTest.Token))
            {
                rs.DoQuery("SELECT \"ManBtchNum\", \"ManSerNum\" FROM \"OITM\" WHERE \"ItemCode\" = @p0", qcTest.U_ItemCode ?? string.Empty);
                batches = rs.RecordCount > 0 && (string)rs.Fields.Item("ManBtchNum").Value == "Y";
                serials = rs.RecordCount > 0 && (string)rs.Fields.Item("ManSerNum").Value == "Y";
            }
            if (batches)
                return qcTest.Batches.Count > 0 ? ManageType.Batch : ManageType.EmptyBatchStockListError;
            if (serials)
                return qcTest.SerialNumbers.Count > 0 ? ManageType.Serial : ManageType.EmptySerialStockListError;
            return ManageType.Item;
        }
    }
}
