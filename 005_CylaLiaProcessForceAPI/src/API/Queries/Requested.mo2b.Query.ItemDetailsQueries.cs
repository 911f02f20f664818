using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class ItemDetailsQueries
        {
            /// <summary>The item's default revision: its code (column 0) and description; no row when it has none.</summary>
            public static CTRecordset GetDefaultRevision(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_Code\", T1.\"U_Description\" FROM \"@DORBEFEN_OIDT\" T0 " +
                    "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Default\" = 'Y'", itemCode);
                return rs;
            }
        }
    }
}
