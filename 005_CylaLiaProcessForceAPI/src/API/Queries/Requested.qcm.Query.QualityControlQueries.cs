using System.Collections.Generic;
using System.Linq;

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
