using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The bills of materials (Code) that take the item's revision given as a component line;
            /// each once, by code.
            /// </summary>
            public static CTRecordset GetMatchingBomCodes(string token, string itemCode, string revision)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT DISTINCT T0.\"Code\" FROM \"@DORBEFEN_BOM1\" T0 WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_Revision\" = @p1 ORDER BY T0.\"Code\"",
                    itemCode, revision);
                return rs;
            }
        }
    }
}
