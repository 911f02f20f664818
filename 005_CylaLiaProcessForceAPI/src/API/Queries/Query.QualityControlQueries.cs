using System;
using CylaLia.Core.DI.Database;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Queries.QualityControl;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The codes (Code) of the test protocols of the item and revision that apply to
            /// manufacturing orders (U_TrsMnfOrder = 'Y'), valid on the date (as GetTestProtocolTemplatesCodes).
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodesItemCodeForRetestForMOR(string token, DateTime date, string itemCode, string revCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(ManufacturingOrderTestProtocols, date.Date, itemCode, revCode ?? string.Empty);
                return rs;
            }

            /// <summary>As GetTestProtocolTemplatesCodesItemCodeForRetestForMOR, of the protocols of the operation (U_TrsOprCode).</summary>
            public static CTRecordset GetTestProtocolTemplatesCodesItemCodeForRetestForMOROperation(string token, DateTime date, string itemCode, string revCode, string operationCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(ManufacturingOrderTestProtocols + " AND T0.\"U_TrsOprCode\" = @p3", date.Date, itemCode, revCode ?? string.Empty, operationCode);
                return rs;
            }

            private static readonly string ManufacturingOrderTestProtocols = TestProtocolsOfTransaction("U_TrsMnfOrder");

            /// <summary>The codes of the item and revision's test protocols (@p1, @p2) valid on the date (@p0) whose transaction flag is ticked.</summary>
            private static string TestProtocolsOfTransaction(string transactionFlag)
            {
                return "SELECT T0.\"Code\" FROM \"@DORBEFEN_OTCL\" T0 " +
                    "WHERE T0.\"U_ItemCode\" = @p1 AND COALESCE(T0.\"U_RevCode\", '') = @p2 AND T0.\"" + transactionFlag + "\" = 'Y' " +
                    "AND (T0.\"U_ValidFrom\" IS NULL OR T0.\"U_ValidFrom\" <= @p0) AND (T0.\"U_ValidTo\" IS NULL OR T0.\"U_ValidTo\" >= @p0)";
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        // Used by plant maintenance (the inspection results' date filter).
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The date given as dd-MM-yyyy as an expression that the callers compare a document's
            /// creation or update date with (they place it after >= or <= in the text they build).
            /// </summary>
            public static string QualityControlTestsCreationWizardDateConditionSubQuery(string date)
            {
                System.DateTime value = System.DateTime.ParseExact(date, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                return "(SELECT TO_DATE('" + value.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + "', 'DD-MM-YYYY') FROM DUMMY)";
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The codes (column 0, the "Code" the test protocol choose-from-list filters on) of the
            /// test protocols valid on the given date: no valid-from date or one on or before it, and
            /// no valid-to date or one on or after it.
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodes(DateTime createdDate)
            {
                return TestProtocolCodesValidOn(createdDate, "");
            }

            /// <summary>
            /// As GetTestProtocolTemplatesCodes, of the test protocols that create a test pool
            /// (U_FrqCreatePool = 'Y').
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodesForPool(DateTime createdDate)
            {
                return TestProtocolCodesValidOn(createdDate, " AND T0.\"U_FrqCreatePool\" = 'Y'");
            }

            private static CTRecordset TestProtocolCodesValidOn(DateTime date, string condition)
            {
                var qm = new QueryManager();
                qm.CommandText = "SELECT T0.\"Code\" FROM \"@DORBEFEN_OTCL\" T0 " +
                    "WHERE (T0.\"U_ValidFrom\" IS NULL OR T0.\"U_ValidFrom\" <= @date) " +
                    "AND (T0.\"U_ValidTo\" IS NULL OR T0.\"U_ValidTo\" >= @date)" + condition;
                qm.AddParameter("date", date.Date);
                return qm.Execute();
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The SQL text (for the data selector, which runs it as given) of the quality control
            /// tests and test pools made for a transaction: the item, revision and operation when
            /// given, the transaction document (U_MnfOrder) when above 0, the transaction types when
            /// any, and the serial number's system number when above 0 (tests holding that serial
            /// number). Columns in the order of the selector's captions; "QCPool" (Y for a pool) and
            /// "DocEntry" tell which document opens.
            /// </summary>
            public static string QualityControlTestAndPoolDocuments(string itemCode, string revCode, string operationCode, int transactionDocEntry, List<string> transactionTypes, int serialSysNumber)
            {
                return QualityControlTestOrPoolSelect("@DORBEFEN_OQCT", "N", itemCode, revCode, operationCode, transactionDocEntry, transactionTypes, serialSysNumber)
                    + (serialSysNumber > 0 ? "" : " UNION ALL " + QualityControlTestOrPoolSelect("@DORBEFEN_OQCP", "Y", itemCode, revCode, operationCode, transactionDocEntry, transactionTypes, 0));
            }

            private static string QualityControlSqlText(string value)
            {
                return "N'" + (value ?? string.Empty).Replace("'", "''") + "'";
            }

            private static string QualityControlTestOrPoolSelect(string table, string pool, string itemCode, string revCode, string operationCode, int transactionDocEntry, List<string> transactionTypes, int serialSysNumber)
            {
                bool test = pool == "N";
                string sql = "SELECT '" + pool + "' AS \"QCPool\", T0.\"U_TransType\" AS \"TransType\", T0.\"U_TransType\" AS \"TransTypeName\", T0.\"DocNum\", " +
                    "T0.\"U_MnfOprCode\" AS \"OprCode\", T0.\"U_TestProtocolNo\" AS \"TestProtocolNo\", " +
                    (test ? "T0.\"U_ItemName\"" : "I.\"ItemName\"") + " AS \"ItemName\", T0.\"U_ItemCode\" AS \"ItemCode\", " +
                    (test ? "T0.\"U_ItemUoM\"" : "I.\"InvntryUom\"") + " AS \"UoM\", T0.\"U_RevCode\" AS \"RevCode\", T0.\"U_WhsCode\" AS \"WhsCode\", " +
                    "C.\"DocNum\" AS \"ComplaintDocNum\", T0.\"U_PrjCode\" AS \"PrjCode\", T0.\"DocEntry\", S.\"SeriesName\" AS \"Series\", " +
                    "M.\"DocNum\" AS \"MorDocNum\", T0.\"U_InsCode\" AS \"InsCode\", T0.\"U_Status\" AS \"Status\", T0.\"U_Created\" AS \"Created\", " +
                    "(SELECT MAX(O.\"U_Status\") FROM \"@DORBEFEN_MOR12\" O WHERE O.\"DocEntry\" = M.\"DocEntry\" AND O.\"U_OprCode\" = T0.\"U_MnfOprCode\") AS \"OprStatus\", " +
                    "T0.\"U_OnHold\" AS \"OnHold\", T0.\"U_WaitingNcmr\" AS \"WaitingNcmr\", M.\"U_Status\" AS \"MorStatus\", " +
                    "T0.\"U_TestStatus\" AS \"TestStatus\", T0.\"U_PassFailDate\" AS \"PassFailDate\" " +
                    "FROM \"" + table + "\" T0 " +
                    "LEFT JOIN \"OITM\" I ON I.\"ItemCode\" = T0.\"U_ItemCode\" " +
                    "LEFT JOIN \"@DORBEFEN_OCPL\" C ON C.\"DocEntry\" = T0.\"U_ComplaintNo\" " +
                    "LEFT JOIN \"NNM1\" S ON S.\"Series\" = T0.\"Series\" " +
                    "LEFT JOIN \"@DORBEFEN_OMOR\" M ON M.\"DocEntry\" = T0.\"U_MnfOrder\" AND T0.\"U_TransType\" IN ('MN', 'MO') " +
                    "WHERE 1 = 1";
                if (!string.IsNullOrEmpty(itemCode))
                    sql += " AND T0.\"U_ItemCode\" = " + QualityControlSqlText(itemCode);
                if (!string.IsNullOrEmpty(revCode))
                    sql += " AND T0.\"U_RevCode\" = " + QualityControlSqlText(revCode);
                if (!string.IsNullOrEmpty(operationCode))
                    sql += " AND T0.\"U_MnfOprCode\" = " + QualityControlSqlText(operationCode);
                if (transactionDocEntry > 0)
                    sql += " AND T0.\"U_MnfOrder\" = " + transactionDocEntry;
                if (transactionTypes != null && transactionTypes.Count > 0)
                    sql += " AND T0.\"U_TransType\" IN (" + string.Join(", ", transactionTypes.Select(QualityControlSqlText)) + ")";
                if (serialSysNumber > 0)
                    sql += " AND EXISTS (SELECT 1 FROM \"@DORBEFEN_QCT3\" T3 WHERE T3.\"DocEntry\" = T0.\"DocEntry\" AND T3.\"U_SysNumber\" = " + serialSysNumber + ")";
                return sql;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The SQL text (for the data selector, which takes SQL text only) of the item's test
            /// protocols that apply to a transaction, as QualityControlBaseQueries.CountOfQualityControlTestProtocols
            /// counts them. Columns in the order of the QC test tools' selector captions: whether the
            /// protocol makes a test pool (U_FrqCreatePool, hidden, read by name), the same as the
            /// shown test type, the protocol's code (U_TestPrclCode, read by name) and name, item,
            /// revision and template.
            /// </summary>
            public static string QualityControlTestProtocols(string itemCode, string revisionCode, string operationCode, string transactionTypeField, string businessPartnerTypeField, string businessPartnerCode, bool isPickReceipt)
            {
                var qm = new QueryManager();
                qm.CommandText = "SELECT T0.\"U_FrqCreatePool\", T0.\"U_FrqCreatePool\" AS \"QCTestType\", T0.\"U_TestPrclCode\", T0.\"U_TestPrclName\", " +
                    "T0.\"U_ItemCode\", T0.\"U_RevCode\", T0.\"U_TemplateCode\" FROM \"@DORBEFEN_OTCL\" T0 " +
                    "WHERE T0.\"U_ItemCode\" = @itemCode AND T0." + QualityControlBaseQueries.Column(transactionTypeField) + " = 'Y' " +
                    "AND (@revCode = '' OR IFNULL(T0.\"U_RevCode\", '') = '' OR T0.\"U_RevCode\" = @revCode) " +
                    "AND (@oprCode = '' OR IFNULL(T0.\"U_TrsOprCode\", '') = '' OR T0.\"U_TrsOprCode\" = @oprCode) " +
                    QualityControlBaseQueries.PartnerCondition(businessPartnerTypeField, "@bpCode", isPickReceipt);
                qm.AddParameter("itemCode", itemCode);
                qm.AddParameter("revCode", revisionCode ?? string.Empty);
                qm.AddParameter("oprCode", operationCode ?? string.Empty);
                qm.AddParameter("bpCode", businessPartnerCode ?? string.Empty);
                return qm.GetPreparedSQL();
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The codes (Code) of the test protocols of the item and revision for a batch's retest
            /// (U_TrsInvBtchReTest = 'Y'), valid on the date (as GetTestProtocolTemplatesCodesItemCodeForRetestForMOR).
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodesItemCodeForRetest(string token, DateTime date, string itemCode, string revCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(TestProtocolsOfTransaction("U_TrsInvBtchReTest"), date.Date, itemCode, revCode ?? string.Empty);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        // Used by the QC tests creation wizard and the QC test documents generator.
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// A document type's items and test protocols without a QC test, one row per document, item and
            /// protocol (the wizard's grid columns): the parameters @TransactionType and @DocumentTypeDescription
            /// ({0} and {1} unused), {2} header and {3} lines table, {4} business partner condition, {5} the
            /// protocol's transaction field; the caller adds the last condition. The number of objects is the
            /// number of batches the document moved of the item (the inventory transaction log), at least one.
            /// </summary>
            internal const string DocumentsWithoutQTQuery = "SELECT DISTINCT 0 AS \"#\", 'N' AS \"Selected\", CAST(@DocumentTypeDescription AS NVARCHAR(254)) AS \"DocumentTypeDescription\", T0.\"ObjType\" AS \"DocumentType\", "
                + "CAST(@TransactionType AS NVARCHAR(254)) AS \"TransactionType\", T0.\"ObjType\" AS \"ObjectType\", T0.\"DocEntry\", T1.\"ItemCode\", P.\"U_TestPrclCode\" AS \"TestProtocolNo\", "
                + "T0.\"CardCode\" AS \"BusinessPartner\", '' AS \"Operation\", CAST(GREATEST(1, (SELECT COUNT(DISTINCT L1.\"SysNumber\") FROM \"OITL\" L0 "
                + "INNER JOIN \"ITL1\" L1 ON L1.\"LogEntry\" = L0.\"LogEntry\" WHERE L0.\"DocType\" = CAST(T0.\"ObjType\" AS INTEGER) AND L0.\"DocEntry\" = T0.\"DocEntry\" "
                + "AND L0.\"ItemCode\" = T1.\"ItemCode\")) AS INTEGER) AS \"NumberOfObjects\", CAST(COALESCE(P.\"U_FrqNumberOfSamples\", 0) AS INTEGER) AS \"NumberOfSamples\", "
                + "COALESCE(P.\"U_FrqCreatePool\", 'N') AS \"CreatePool\", 'N' AS \"QCTestForEachObject\" "
                + "FROM \"{2}\" T0 INNER JOIN \"{3}\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" "
                + "INNER JOIN \"@DORBEFEN_OTCL\" P ON P.\"U_ItemCode\" = T1.\"ItemCode\" AND P.\"{5}\" = 'Y' "
                + "WHERE T0.\"CANCELED\" = 'N' {4} AND NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_OQCT\" Q WHERE Q.\"U_TransType\" = @TransactionType AND Q.\"U_MnfOrder\" = T0.\"DocEntry\" "
                + "AND Q.\"U_ItemCode\" = T1.\"ItemCode\" AND Q.\"U_TestProtocolNo\" = P.\"U_TestPrclCode\") AND ";

            /// <summary>DocumentsWithoutQTQuery of the documents dated from {6} to {7}.</summary>
            public static string QualityControlTestsCreationWizardDocumentsWithoutQTQuery()
            {
                return DocumentsWithoutQTQuery + "T0.\"DocDate\" >= {6} AND T0.\"DocDate\" <= {7}";
            }

            /// <summary>The protocol tests the document when it names no business partner for the transaction or the document's.</summary>
            public static string QCTestDocumentsGeneratorBuisnessPartnerConditionSubQuery(string businessPartnerTransactionField, string transactionType)
            {
                return " AND (COALESCE(P.\"" + businessPartnerTransactionField + "\", '') = '' OR P.\"" + businessPartnerTransactionField + "\" = T0.\"CardCode\")";
            }

            /// <summary>
            /// The manufacturing orders (by required date), their operations and the pick receipts' lines (by
            /// date) without a QC test, in the columns of DocumentsWithoutQTQuery: the parameters
            /// @TransactionType and @DocumentTypeDescription ({0} and {1} unused), {2} business partner
            /// condition, {3} the protocol's transaction field, {4} and {5} the dates; an operation's protocol names the operation (U_TrsOprCode).
            /// </summary>
            public static string QualityControlTestsCreationWizardDocumentsWithoutQTManufacturingOrderQuery()
            {
                return ProductionDocumentsWithoutQTQuery("DORBEFEN_ManufacOrd", "SELECT \"DocEntry\", \"U_RequiredDate\" AS \"DocDate\", '' AS \"CardCode\", \"U_ItemCode\" AS \"ItemCode\", '' AS \"Operation\" FROM \"@DORBEFEN_OMOR\"", "");
            }

            public static string QualityControlTestsCreationWizardDocumentsWithoutQTManufacturingOrderOperationQuery()
            {
                return ProductionDocumentsWithoutQTQuery("DORBEFEN_ManufacOrd", "SELECT H.\"DocEntry\", H.\"U_RequiredDate\" AS \"DocDate\", '' AS \"CardCode\", H.\"U_ItemCode\" AS \"ItemCode\", L.\"U_OprCode\" AS \"Operation\" "
                    + "FROM \"@DORBEFEN_OMOR\" H INNER JOIN \"@DORBEFEN_MOR12\" L ON L.\"DocEntry\" = H.\"DocEntry\"", " AND P.\"U_TrsOprCode\" = T0.\"Operation\"");
            }

            public static string QualityControlTestsCreationWizardDocumentsWithoutQTPickReceiptQuery()
            {
                return ProductionDocumentsWithoutQTQuery("DORBEFEN_PickReceipt", "SELECT H.\"DocEntry\", H.\"U_Date\" AS \"DocDate\", L.\"U_BPCode\" AS \"CardCode\", L.\"U_ItemCode\" AS \"ItemCode\", '' AS \"Operation\" "
                    + "FROM \"@DORBEFEN_OPRE\" H INNER JOIN \"@DORBEFEN_PRE1\" L ON L.\"DocEntry\" = H.\"DocEntry\"", "");
            }

            private static string ProductionDocumentsWithoutQTQuery(string objectType, string lines, string protocolCondition)
            {
                return "SELECT DISTINCT 0 AS \"#\", 'N' AS \"Selected\", CAST(@DocumentTypeDescription AS NVARCHAR(254)) AS \"DocumentTypeDescription\", '" + objectType + "' AS \"DocumentType\", CAST(@TransactionType AS NVARCHAR(254)) AS \"TransactionType\", '"
                    + objectType + "' AS \"ObjectType\", T0.\"DocEntry\", T0.\"ItemCode\", P.\"U_TestPrclCode\" AS \"TestProtocolNo\", T0.\"CardCode\" AS \"BusinessPartner\", T0.\"Operation\", "
                    + "1 AS \"NumberOfObjects\", CAST(COALESCE(P.\"U_FrqNumberOfSamples\", 0) AS INTEGER) AS \"NumberOfSamples\", COALESCE(P.\"U_FrqCreatePool\", 'N') AS \"CreatePool\", 'N' AS \"QCTestForEachObject\" "
                    + "FROM (" + lines + ") T0 INNER JOIN \"@DORBEFEN_OTCL\" P ON P.\"U_ItemCode\" = T0.\"ItemCode\" AND P.\"{3}\" = 'Y'" + protocolCondition
                    + " WHERE 1 = 1 {2} AND NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_OQCT\" Q WHERE Q.\"U_TransType\" = @TransactionType AND Q.\"U_MnfOrder\" = T0.\"DocEntry\" AND Q.\"U_ItemCode\" = T0.\"ItemCode\" "
                    + "AND Q.\"U_TestProtocolNo\" = P.\"U_TestPrclCode\" AND COALESCE(Q.\"U_MnfOprCode\", '') = T0.\"Operation\") AND T0.\"DocDate\" >= {4} AND T0.\"DocDate\" <= {5}";
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        // Used by the upgrade action RepairComplaintsDocNoField (3.30532, upgrades only).
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// Complaints keep the DocEntry of their transaction document in U_DocNo (the complaint screen's
            /// document lists and data selector, the QC test's complaint); a complaint of an earlier version
            /// holds the document's number (DocNum) there. Each such number of a transaction type's document
            /// table (the complaint tools' document types) becomes that document's DocEntry; a number that
            /// names no document, or several, stays as it is.
            /// </summary>
            public static CTRecordset RepairComplaintsU_DocNoField(string token)
            {
                string[,] documents =
                {
                    { "PG", "OPDN" }, { "PP", "OPOR" }, { "PI", "OPCH" }, { "PR", "ORPD" }, { "SS", "ORDR" }, { "SD", "ODLN" },
                    { "SI", "OINV" }, { "SR", "ORDN" }, { "GR", "OIGN" }, { "MN", "@DORBEFEN_OMOR" }, { "MO", "@DORBEFEN_OMOR" },
                };
                var rs = new CTRecordset(token);
                for (int i = 0; i < documents.GetLength(0); i++)
                {
                    string document = "FROM \"" + documents[i, 1] + "\" T1 WHERE CAST(T1.\"DocNum\" AS VARCHAR(11)) = \"@DORBEFEN_OCPL\".\"U_DocNo\"";
                    rs.DoQuery("UPDATE \"@DORBEFEN_OCPL\" SET \"U_DocNo\" = (SELECT CAST(MAX(T1.\"DocEntry\") AS VARCHAR(11)) " + document + ") " +
                        "WHERE \"U_TransType\" = @p0 AND (SELECT COUNT(*) " + document + ") = 1", documents[i, 0]);
                }
                return rs;
            }
        }
    }
}
