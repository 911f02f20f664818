using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>The number of bills of materials (DORBEFEN_OBOM) the item has: one column.</summary>
        public CTRecordset CheckProductTree(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT COUNT(*) AS \"BomCount\" FROM \"@DORBEFEN_OBOM\" B WHERE B.\"U_ItemCode\" = @p0", itemCode);
            return rs;
        }
    }
}
