using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>The batch numbers of the item picked on the pick receipt (its picked lines, @DORBEFEN_PRE2).</summary>
        public CTRecordset GetBatchDataPickReceipt(string token, string itemCode, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT \"U_BnDistNumber\" FROM \"@DORBEFEN_PRE2\" WHERE \"DocEntry\" = @p0 AND \"U_ItemCode\" = @p1 " +
                "AND IFNULL(\"U_BnDistNumber\", '') <> ''", docEntry, itemCode);
            return rs;
        }

        /// <summary>The serial numbers (system numbers) of the item picked on the pick receipt (its picked lines, @DORBEFEN_PRE2).</summary>
        public CTRecordset GetSerialDataPickReceipt(string token, string itemCode, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT \"U_SnSysNumber\" FROM \"@DORBEFEN_PRE2\" WHERE \"DocEntry\" = @p0 AND \"U_ItemCode\" = @p1 " +
                "AND IFNULL(\"U_SnSysNumber\", 0) <> 0", docEntry, itemCode);
            return rs;
        }
    }
}
