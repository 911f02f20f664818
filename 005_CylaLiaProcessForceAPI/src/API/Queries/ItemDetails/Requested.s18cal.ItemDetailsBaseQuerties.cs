using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>
        /// The manufacturing orders (DocEntry, DocNum) that use the item: as the order's item or in
        /// its items (MOR3), co-products (MOR1), phantoms (MOR2) or scrap (MOR4) lines, each order once.
        /// </summary>
        public CTRecordset GetListOfManufacturingOrderWhereItemIsUsed(string token, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT T0.\"DocEntry\", T0.\"DocNum\" FROM \"@DORBEFEN_OMOR\" T0 WHERE T0.\"U_ItemCode\" = @p0 " +
                "OR T0.\"DocEntry\" IN (SELECT \"DocEntry\" FROM \"@DORBEFEN_MOR3\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"DocEntry\" FROM \"@DORBEFEN_MOR1\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"DocEntry\" FROM \"@DORBEFEN_MOR2\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"DocEntry\" FROM \"@DORBEFEN_MOR4\" WHERE \"U_ItemCode\" = @p0) ORDER BY T0.\"DocEntry\"",
                itemCode);
            return rs;
        }
    }
}
