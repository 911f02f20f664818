using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;

namespace CylaLia.ProcessForce.API.Generators
{
    /// <summary>
    /// The QC test documents' generator: here only the document of a QC transaction type, the part
    /// its callers in the build ask for (the generation of the tests themselves is in no file).
    /// </summary>
    public static partial class QCTestDocumentsGenerator
    {
        /// <summary>The document a QC transaction type (U_TransType) refers to.</summary>
        public partial class DocumentProperties
        {
            /// <summary>The document's object type (its series and links are of this type).</summary>
            public string DocumentType { get; set; }
        }

        /// <summary>
        /// The transaction type's document, by the codes the QC test screen loads the transaction
        /// document's series and links with (QualityControlTestTools.SetDefaultSeriesForTransactionDocument):
        /// MN and MO the manufacturing order, PR the pick receipt, PG goods receipt PO (20), GR goods
        /// receipt (59), PP purchase order (22), PI A/P invoice (18), SS sales order (17), SD delivery
        /// (15), SI A/R invoice (13), BT, ST and IT inventory transfer (67); any other type has none ("").
        /// </summary>
        public static DocumentProperties GetDocumentPropertiesByTransactionType(string transactionType)
        {
            string documentType;
            switch (transactionType)
            {
                case "MN":
                case "MO": documentType = "DORBEFEN_ManufacOrd"; break;
                case "PR": documentType = "DORBEFEN_PickReceipt"; break;
                case "PG": documentType = "20"; break;
                case "GR": documentType = "59"; break;
                case "PP": documentType = "22"; break;
                case "PI": documentType = "18"; break;
                case "SS": documentType = "17"; break;
                case "SD": documentType = "15"; break;
                case "SI": documentType = "13"; break;
                case "BT":
                case "ST":
                case "IT": documentType = "67"; break;
                default: documentType = ""; break;
            }
            return new DocumentProperties { DocumentType = documentType };
        }
    }
}

namespace CylaLia.ProcessForce.API.Generators
{
    /// <summary>
    /// Written from its callers (the QC tests creation wizard and the documents' add): the documents whose
    /// lines get QC tests, and the tests made for a document's item and test protocol. A test protocol
    /// (@DORBEFEN_OTCL) names its item (U_ItemCode) and, per transaction, whether it tests it (Y): the goods
    /// receipt PO (U_TrsPurGdsRcptPo, for its business partner U_TrsPurGdsRcptPoBp when one is given), the
    /// A/P invoice (U_TrsPurApInv) and the goods receipt (U_TrsMnfGdsRcpt).
    /// </summary>
    public static partial class QCTestDocumentsGenerator
    {
        public partial class DocumentProperties
        {
            public string DocumentTypeDescription { get; set; }
            public string TransactionType { get; set; }
            public string TransactionTypeDescription { get; set; }
            public string BusinessPartnerTransactionField { get; set; }
            public string TestProtocolTransactionField { get; set; }
            public string DataTableHeader { get; set; }
            public string DataTableRows { get; set; }
        }

        /// <summary>What a QC test is made of: the document's item, its test protocol and how many tests.</summary>
        public class QCTestItemData
        {
            public QCTestItemData(string token, string itemCode, int docEntry, string objectType, string testProtocolCode, string businessPartner, bool createQCTestForEachObject, int numberOfSamples)
            {
                Token = token;
                ItemCode = itemCode;
                DocEntry = docEntry;
                ObjectType = objectType;
                TestProtocolCode = testProtocolCode;
                BusinessPartner = businessPartner;
                CreateQCTestForEachObject = createQCTestForEachObject;
                NumberOfSamples = numberOfSamples;
            }

            public string Token { get; set; }
            public string ItemCode { get; set; }
            public int DocEntry { get; set; }
            public string ObjectType { get; set; }
            public string TestProtocolCode { get; set; }
            public string BusinessPartner { get; set; }
            public bool CreateQCTestForEachObject { get; set; }
            public bool CreatePool { get; set; }
            public int NumberOfSamples { get; set; }
            public string OperationCode { get; set; }
        }

        public static readonly string[] SupportedAutoCreateTestDocumentsTypes = { "20", "18", "59" };

        public static DocumentProperties GetDocumentPropertiesByDocumentType(string documentType)
        {
            switch (documentType)
            {
                case "20": return Properties("20", "Goods Receipt PO", "PG", "Purchasing - Goods Receipt PO", "U_TrsPurGdsRcptPoBp", "U_TrsPurGdsRcptPo", "OPDN", "PDN1");
                case "18": return Properties("18", "A/P Invoice", "PI", "Purchasing - A/P Invoice", "", "U_TrsPurApInv", "OPCH", "PCH1");
                case "59": return Properties("59", "Goods Receipt", "GR", "Inventory - Goods Receipt", "", "U_TrsMnfGdsRcpt", "OIGN", "IGN1");
                default: return null;
            }
        }

        private static DocumentProperties Properties(string type, string description, string transactionType, string transactionDescription, string businessPartnerField, string protocolField, string header, string rows)
        {
            return new DocumentProperties
            {
                DocumentType = type, DocumentTypeDescription = description, TransactionType = transactionType, TransactionTypeDescription = transactionDescription,
                BusinessPartnerTransactionField = businessPartnerField, TestProtocolTransactionField = protocolField, DataTableHeader = header, DataTableRows = rows
            };
        }

        /// <summary>
        /// Whether the application engine makes the test documents; it is not here (no job of it is enabled,
        /// see AEJobManager), so the add-on makes them.
        /// </summary>
        public static bool GenerateQCTestDocumentsFromExternalApplication(string token)
        {
            return false;
        }

        /// <summary>
        /// The tests of an added document: one per item and test protocol of its lines whose protocol tests
        /// the document's transaction and creates its tests automatically (U_FrqAutoCreate Y), as the wizard
        /// lists them; a document that has them already gets none.
        /// </summary>
        public static void GenerateAutoQCTestDocuments(string token, string objectType, int docEntry)
        {
            DocumentProperties properties = GetDocumentPropertiesByDocumentType(objectType);
            if (properties == null || docEntry <= 0)
                return;
            string businessPartner = string.IsNullOrEmpty(properties.BusinessPartnerTransactionField) ? ""
                : Queries.Query.QualityControlQueries.QCTestDocumentsGeneratorBuisnessPartnerConditionSubQuery(properties.BusinessPartnerTransactionField, properties.TransactionType);
            var query = new QueryManager();
            query.CommandText = string.Format(Queries.Query.QualityControlQueries.DocumentsWithoutQTQuery + "T0.\"DocEntry\" = @DocEntry AND P.\"U_FrqAutoCreate\" = 'Y'",
                properties.TransactionType, properties.DocumentTypeDescription, properties.DataTableHeader, properties.DataTableRows, businessPartner, properties.TestProtocolTransactionField);
            query.AddParameter("TransactionType", properties.TransactionType);
            query.AddParameter("DocumentTypeDescription", properties.DocumentTypeDescription);
            query.AddParameter("DocEntry", docEntry);
            var tests = new List<QCTestItemData>();
            using (var rs = query.Execute(token))
            {
                for (; !rs.EoF; rs.MoveNext())
                {
                    tests.Add(new QCTestItemData(token, Convert.ToString(rs.Fields.Item("ItemCode").Value), docEntry, objectType, Convert.ToString(rs.Fields.Item("TestProtocolNo").Value),
                        Convert.ToString(rs.Fields.Item("BusinessPartner").Value), false, Convert.ToInt32(rs.Fields.Item("NumberOfSamples").Value))
                    { CreatePool = "Y".Equals(Convert.ToString(rs.Fields.Item("CreatePool").Value)) });
                }
            }
            foreach (QCTestItemData test in tests)
                CreateQCTests(test);
        }

        /// <summary>
        /// The tests of a document's item and test protocol (the transaction document in U_MnfOrder), new
        /// (status CR, test status TD, inventory move PS), with the batches the document moved of the item
        /// (the inventory transaction log): one test for all of them, or one per batch when asked; true
        /// when all were added.
        /// </summary>
        public static bool CreateQCTests(QCTestItemData data)
        {
            DocumentProperties properties = GetDocumentPropertiesByDocumentType(data.ObjectType);
            if (properties == null)
                return false;
            List<string> batches = DocumentBatches(data.Token, data.ObjectType, data.DocEntry, data.ItemCode);
            var groups = data.CreateQCTestForEachObject && batches.Count > 0 ? batches.Select(p => new List<string> { p }).ToList() : new List<List<string>> { batches };
            bool result = true;
            foreach (List<string> group in groups)
            {
                var test = new QualityControlTest2(data.Token)
                {
                    U_TestProtocolNo = data.TestProtocolCode,
                    U_ItemCode = data.ItemCode,
                    U_ItemName = QueryManager.ExecuteSimpleQuery<string>(data.Token, "OITM", "ItemName", "ItemCode", data.ItemCode),
                    U_Status = "CR",
                    U_TestStatus = "TD",
                    U_InvMove = "PS",
                    U_Created = DateTime.Today,
                    U_TransType = properties.TransactionType,
                    U_BpCode = data.BusinessPartner,
                    U_MnfOrder = data.DocEntry,
                    U_MnfOprCode = data.OperationCode,
                    U_NumberOfSamples = data.NumberOfSamples,
                    U_CreateQCTestPool = data.CreatePool ? "Y" : "N",
                };
                foreach (string batch in group)
                {
                    test.Batches.Add();
                    test.Batches.U_Batch = batch;
                }
                result &= test.Add() == 0;
            }
            return result;
        }

        /// <summary>
        /// The tests of a goods receipt without batch lines get the batches the receipt moved of their item.
        /// </summary>
        public static void RefillListOfMissingBatchesAndSerialNumbers(string token, int docEntry)
        {
            var tests = new List<int>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T0.\"DocEntry\" FROM \"@DORBEFEN_OQCT\" T0 WHERE T0.\"U_TransType\" = 'GR' AND T0.\"U_MnfOrder\" = @p0 "
                    + "AND NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_QCT2\" T1 WHERE T1.\"DocEntry\" = T0.\"DocEntry\" AND COALESCE(T1.\"U_Batch\", '') <> '')", docEntry);
                for (; !rs.EoF; rs.MoveNext())
                    tests.Add(Convert.ToInt32(rs.Fields.Item("DocEntry").Value));
            }
            foreach (int entry in tests)
            {
                var test = new QualityControlTest2(token);
                if (test.GetByKey(entry) != 0)
                    continue;
                List<string> batches = DocumentBatches(token, "59", docEntry, test.U_ItemCode);
                if (batches.Count == 0)
                    continue;
                foreach (string batch in batches)
                {
                    test.Batches.Add();
                    test.Batches.U_Batch = batch;
                }
                test.Update();
            }
        }

        private static List<string> DocumentBatches(string token, string objectType, int docEntry, string itemCode)
        {
            var result = new List<string>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT DISTINCT T2.\"DistNumber\" FROM \"OITL\" T0 INNER JOIN \"ITL1\" T1 ON T1.\"LogEntry\" = T0.\"LogEntry\" "
                    + "INNER JOIN \"OBTN\" T2 ON T2.\"ItemCode\" = T1.\"ItemCode\" AND T2.\"SysNumber\" = T1.\"SysNumber\" "
                    + "WHERE T0.\"DocType\" = @p0 AND T0.\"DocEntry\" = @p1 AND T0.\"ItemCode\" = @p2 ORDER BY 1", int.Parse(objectType), docEntry, itemCode);
                for (; !rs.EoF; rs.MoveNext())
                    result.Add(Convert.ToString(rs.Fields.Item(0).Value));
            }
            return result;
        }
    }
}
