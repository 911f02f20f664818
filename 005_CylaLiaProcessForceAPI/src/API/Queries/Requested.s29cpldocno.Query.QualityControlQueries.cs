using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        // Requested by the upgrade action RepairComplaintsDocNoField (3.30532, upgrades only).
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
