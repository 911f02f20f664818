using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    /// <summary>The whole batch trace graph: its links (edges) and its batches (nodes).</summary>
    public class HAHAItemDetailsQueries
    {
        /// <summary>
        /// Every link between batches (FromItemCode, FromBatchNo, FromQuantity, ToItemCode,
        /// ToBatchNo, ToQuantity): a batch issued into a manufacturing order and a batch received
        /// from it, as ItemDetailsBaseQuerties.GetBatchTrace reads them.
        /// </summary>
        public CTRecordset GetBatchTraceEdges(string token)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("WITH " + ItemDetailsBaseQuerties.BatchTraceEdgesSql + " SELECT \"FromItemCode\", \"FromSysNum\" AS \"FromBatchNo\", \"FromQty\" AS \"FromQuantity\", " +
                "\"ToItemCode\", \"ToSysNum\" AS \"ToBatchNo\", \"ToQty\" AS \"ToQuantity\" FROM \"Edge\"", ItemDetailsBaseQuerties.ManufacturingOrderObject);
            return rs;
        }

        /// <summary>Every batch (ItemCode, BatchNo: its system number, Quantity) of the batch numbers (OBTN).</summary>
        public CTRecordset GetBatchTraceNodes(string token)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"ItemCode\", \"SysNumber\" AS \"BatchNo\", \"Quantity\" FROM \"OBTN\"");
            return rs;
        }
    }
}
