using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The line numbers (U_LineNum, first column) of the manufacturing order's operation resource lines
            /// (@DORBEFEN_MOR16) that belong to the same routing operation as its resource line lineNum, that one included.
            /// </summary>
            public static CTRecordset GetLineNumsForOperation(string token, int docEntry, int lineNum)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_LineNum\" FROM \"@DORBEFEN_MOR16\" T0 " +
                    "INNER JOIN \"@DORBEFEN_MOR16\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"U_RtgOprCode\" = T0.\"U_RtgOprCode\" " +
                    "WHERE T0.\"DocEntry\" = @p0 AND T0.\"U_LineNum\" = @p1 ORDER BY T1.\"U_LineNum\"",
                    docEntry, lineNum);
                return rs;
            }
        }
    }
}
