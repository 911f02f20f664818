using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The bills of materials (U_ItemCode, U_Revision) with a component line that has a
            /// result but a batch result of zero.
            /// </summary>
            public static CTRecordset GetPotentialProblematicBoms(string token = "")
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT DISTINCT T0.\"U_ItemCode\", T0.\"U_Revision\" FROM \"@DORBEFEN_OBOM\" T0 " +
                    "INNER JOIN \"@DORBEFEN_BOM1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE COALESCE(T1.\"U_BatchResult\", 0) = 0 AND COALESCE(T1.\"U_Result\", 0) <> 0 ORDER BY T0.\"U_ItemCode\", T0.\"U_Revision\"");
                return rs;
            }
        }
    }
}
