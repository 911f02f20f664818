using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    public partial class QualityControlBaseQueries
    {
        /// <summary>
        /// The test protocols (U_TestPrclCode) of the item that apply to stock transfers, for the
        /// business partner or for any (no partner set); no row when there is none.
        /// </summary>
        public CTRecordset TestProtocolExistsStockTransfer(string token, string itemCode, string bpCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_TestPrclCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = @p0 AND \"U_StockTrans\" = 'Y' " +
                "AND (IFNULL(\"U_TrsPurGdsRcptPoBp\", '') = '' OR \"U_TrsPurGdsRcptPoBp\" = @p1)", itemCode, bpCode ?? string.Empty);
            return rs;
        }
    }
}
