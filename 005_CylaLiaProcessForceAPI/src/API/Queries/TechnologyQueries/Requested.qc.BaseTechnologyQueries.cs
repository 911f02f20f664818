using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    /// <summary>Queries on the manufacturing orders and their routings.</summary>
    public partial class BaseTechnologyQueries
    {
        /// <summary>The operations (U_OprCode) of the manufacturing order's routings, in line order.</summary>
        public CTRecordset GetManufacturingOrderOperations(string token, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_OprCode\" FROM \"@DORBEFEN_MOR12\" WHERE \"DocEntry\" = @p0 ORDER BY \"LineId\"", docEntry);
            return rs;
        }

        /// <summary>The manufacturing orders (DocEntry) of the series that make the item.</summary>
        public CTRecordset GetManufacturingOrderDocEntries(string token, int series, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"DocEntry\" FROM \"@DORBEFEN_OMOR\" WHERE \"Series\" = @p0 AND \"U_ItemCode\" = @p1 ORDER BY \"DocEntry\"", series, itemCode);
            return rs;
        }

        /// <summary>The manufacturing orders (DocEntry) of the series that make the item and have routing operations.</summary>
        public CTRecordset GetManufacturingOrderOperationDocEntries(string token, int series, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT o.\"DocEntry\" FROM \"@DORBEFEN_OMOR\" o JOIN \"@DORBEFEN_MOR12\" r ON r.\"DocEntry\" = o.\"DocEntry\" " +
                "WHERE o.\"Series\" = @p0 AND o.\"U_ItemCode\" = @p1 ORDER BY o.\"DocEntry\"", series, itemCode);
            return rs;
        }
    }
}
