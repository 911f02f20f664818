using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    public partial class QualityControlBaseQueries
    {
        /// <summary>
        /// The test protocols (U_TestPrclCode) of the item that apply to manufacturing pick receipts,
        /// for the business partner or for any (no partner set); no row when there is none.
        /// </summary>
        public CTRecordset TestProtocolExistsPickReceipt(string token, string itemCode, string bpCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_TestPrclCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = @p0 AND \"U_TrsMnfPickRcpt\" = 'Y' " +
                "AND (IFNULL(\"U_TrsMnfPickRcptBp\", '') = '' OR \"U_TrsMnfPickRcptBp\" = @p1)", itemCode, bpCode ?? string.Empty);
            return rs;
        }
    }
}
