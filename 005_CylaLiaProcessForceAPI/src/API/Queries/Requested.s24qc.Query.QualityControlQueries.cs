namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        // Requested by the QC tests creation wizard and the QC test documents generator.
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// A document type's items and test protocols without a QC test, one row per document, item and
            /// protocol (the wizard's grid columns): {0} transaction type, {1} document type description,
            /// {2} header and {3} lines table, {4} business partner condition, {5} the protocol's transaction
            /// field; the caller adds the last condition. The number of objects is the number of batches the
            /// document moved of the item (the inventory transaction log), at least one.
            /// </summary>
            internal const string DocumentsWithoutQTQuery = "SELECT DISTINCT 0 AS \"#\", 'N' AS \"Selected\", N'{1}' AS \"DocumentTypeDescription\", T0.\"ObjType\" AS \"DocumentType\", "
                + "'{0}' AS \"TransactionType\", T0.\"ObjType\" AS \"ObjectType\", T0.\"DocEntry\", T1.\"ItemCode\", P.\"U_TestPrclCode\" AS \"TestProtocolNo\", "
                + "T0.\"CardCode\" AS \"BusinessPartner\", '' AS \"Operation\", CAST(GREATEST(1, (SELECT COUNT(DISTINCT L1.\"SysNumber\") FROM \"OITL\" L0 "
                + "INNER JOIN \"ITL1\" L1 ON L1.\"LogEntry\" = L0.\"LogEntry\" WHERE L0.\"DocType\" = CAST(T0.\"ObjType\" AS INTEGER) AND L0.\"DocEntry\" = T0.\"DocEntry\" "
                + "AND L0.\"ItemCode\" = T1.\"ItemCode\")) AS INTEGER) AS \"NumberOfObjects\", CAST(COALESCE(P.\"U_FrqNumberOfSamples\", 0) AS INTEGER) AS \"NumberOfSamples\", "
                + "COALESCE(P.\"U_FrqCreatePool\", 'N') AS \"CreatePool\", 'N' AS \"QCTestForEachObject\" "
                + "FROM \"{2}\" T0 INNER JOIN \"{3}\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" "
                + "INNER JOIN \"@DORBEFEN_OTCL\" P ON P.\"U_ItemCode\" = T1.\"ItemCode\" AND P.\"{5}\" = 'Y' "
                + "WHERE T0.\"CANCELED\" = 'N' {4} AND NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_OQCT\" Q WHERE Q.\"U_TransType\" = '{0}' AND Q.\"U_MnfOrder\" = T0.\"DocEntry\" "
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
            /// date) without a QC test, in the columns of DocumentsWithoutQTQuery: {0} transaction type, {1}
            /// document type description, {2} business partner condition, {3} the protocol's transaction field,
            /// {4} and {5} the dates; an operation's protocol names the operation (U_TrsOprCode).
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
                return "SELECT DISTINCT 0 AS \"#\", 'N' AS \"Selected\", N'{1}' AS \"DocumentTypeDescription\", '" + objectType + "' AS \"DocumentType\", '{0}' AS \"TransactionType\", '"
                    + objectType + "' AS \"ObjectType\", T0.\"DocEntry\", T0.\"ItemCode\", P.\"U_TestPrclCode\" AS \"TestProtocolNo\", T0.\"CardCode\" AS \"BusinessPartner\", T0.\"Operation\", "
                    + "1 AS \"NumberOfObjects\", CAST(COALESCE(P.\"U_FrqNumberOfSamples\", 0) AS INTEGER) AS \"NumberOfSamples\", COALESCE(P.\"U_FrqCreatePool\", 'N') AS \"CreatePool\", 'N' AS \"QCTestForEachObject\" "
                    + "FROM (" + lines + ") T0 INNER JOIN \"@DORBEFEN_OTCL\" P ON P.\"U_ItemCode\" = T0.\"ItemCode\" AND P.\"{3}\" = 'Y'" + protocolCondition
                    + " WHERE 1 = 1 {2} AND NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_OQCT\" Q WHERE Q.\"U_TransType\" = '{0}' AND Q.\"U_MnfOrder\" = T0.\"DocEntry\" AND Q.\"U_ItemCode\" = T0.\"ItemCode\" "
                    + "AND Q.\"U_TestProtocolNo\" = P.\"U_TestPrclCode\" AND COALESCE(Q.\"U_MnfOprCode\", '') = T0.\"Operation\") AND T0.\"DocDate\" >= {4} AND T0.\"DocDate\" <= {5}";
            }
        }
    }
}
