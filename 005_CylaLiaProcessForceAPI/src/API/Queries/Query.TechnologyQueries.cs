using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        /// <summary>Queries on the technology of items: bills of materials, routings, operations.</summary>
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The routings (U_RtgCode, first column) of the bill of materials of the item revision.
            /// </summary>
            public static CTRecordset GetAvalibleRouting(string token, string itemCode, string revision)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_RtgCode\" FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"@DORBEFEN_BOM11\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_Revision\" = @p1 ORDER BY T1.\"LineId\"",
                    itemCode, revision);
                return rs;
            }
        }
    }
}
