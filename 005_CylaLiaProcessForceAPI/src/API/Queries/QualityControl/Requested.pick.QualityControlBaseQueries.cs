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

        /// <summary>
        /// The test protocols (U_TestPrclCode) of the item that apply to goods receipts, for the
        /// business partner or for any (no partner set); no row when there is none.
        /// </summary>
        public CTRecordset TestProtocolExistsGoodReceipt(string token, string itemCode, string bpCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_TestPrclCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = @p0 AND \"U_TrsMnfGdsRcpt\" = 'Y' " +
                "AND (IFNULL(\"U_TrsPurGdsRcptPoBp\", '') = '' OR \"U_TrsPurGdsRcptPoBp\" = @p1)", itemCode, bpCode ?? string.Empty);
            return rs;
        }

        /// <summary>
        /// The quality control tests (DocEntry) of the item made for the goods receipt (its DocEntry
        /// in U_MnfOrder, transaction type GR); no row when there is none.
        /// </summary>
        public CTRecordset QCTExistsGoodReceipt(string token, string itemCode, int docEntry)
        {
            return QCTestExistsForTransactionType(token, itemCode, docEntry, "GR", 0);
        }

        /// <summary>
        /// The test protocols (U_TestPrclCode) of the item that apply to goods receipt POs, for the
        /// business partner or for any (no partner set); no row when there is none.
        /// </summary>
        public CTRecordset TestProtocolExists(string token, string itemCode, string bpCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_TestPrclCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = @p0 AND \"U_TrsPurGdsRcptPo\" = 'Y' " +
                "AND (IFNULL(\"U_TrsPurGdsRcptPoBp\", '') = '' OR \"U_TrsPurGdsRcptPoBp\" = @p1)", itemCode, bpCode ?? string.Empty);
            return rs;
        }

        /// <summary>
        /// The quality control tests (DocEntry) of the item made for the goods receipt PO (its DocEntry
        /// in U_MnfOrder, transaction type PG); no row when there is none.
        /// </summary>
        public CTRecordset QCTExistsGoodReceiptPO(string token, string itemCode, int docEntry)
        {
            return QCTestExistsForTransactionType(token, itemCode, docEntry, "PG", 0);
        }
    }
}
