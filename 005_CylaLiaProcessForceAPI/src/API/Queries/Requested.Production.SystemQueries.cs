using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        // Requested by the production area (the bill of materials of a client product tree).
        public static partial class SystemQueries
        {
            /// <summary>The bills of materials of the item (Code, first column), the first one first.</summary>
            public static CTRecordset GetFirstBOMToOpen(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OBOM\" T0 WHERE T0.\"U_ItemCode\" = @p0 ORDER BY T0.\"Code\"", itemCode);
                return rs;
            }
        }
    }
}
