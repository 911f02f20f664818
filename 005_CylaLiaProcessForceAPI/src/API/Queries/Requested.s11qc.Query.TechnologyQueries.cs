using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The operations of the routings of the bill of materials of the item revision, each once:
            /// code (U_OprCode, first column) and name (U_OprName).
            /// </summary>
            public static CTRecordset GetItemRevisionOperations(string token, string itemCode, string revision)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT DISTINCT T1.\"U_OprCode\", T2.\"U_OprName\" FROM \"@DORBEFEN_OBOM\" T0 " +
                    "INNER JOIN \"@DORBEFEN_BOM12\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "INNER JOIN \"@DORBEFEN_OOPR\" T2 ON T2.\"U_OprCode\" = T1.\"U_OprCode\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_Revision\" = @p1 ORDER BY T1.\"U_OprCode\"",
                    itemCode, revision);
                return rs;
            }
        }
    }
}
