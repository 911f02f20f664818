using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    public partial class BaseTechnologyQueries
    {
        /// <summary>How many bills of materials (DORBEFEN_OBOM) the item heads, as the first (and only) field.</summary>
        public CTRecordset IsItemUsedInBillOfMaterialsHeader(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT COUNT(*) AS \"Count\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = @p0", itemCode);
            return rs;
        }
    }
}
