// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the sales order's
// right-click handler (004 SalesOrderContextMenuEventHandler.2), which keeps a line made for an order.
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    public partial class BaseTechnologyQueries
    {
        /// <summary>One row: how many manufacturing orders' sales order lines (DORBEFEN_MOR6) name the sales order's line.</summary>
        public CTRecordset IsSalesOrderAssignedToManufacturingOrder(string token, int docEntry, int docNum, int lineNum)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_MOR6\" WHERE \"U_DocEntry\" = @p0 AND \"U_DocNo\" = @p1 AND \"U_LineNo\" = @p2",
                docEntry, docNum.ToString(), lineNum);
            return rs;
        }
    }
}
