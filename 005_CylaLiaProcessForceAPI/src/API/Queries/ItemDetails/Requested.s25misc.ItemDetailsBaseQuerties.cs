using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        // The item details question dialog's revision update (its OK button): the revision picked in the
        // dialog goes onto the item's lines. A judgement, as no file says more: every line of the item
        // (components, co-products, scraps, phantoms) takes it; in manufacturing orders only the orders that
        // are not finished or closed.
        private static readonly string[] BillOfMaterialsLineTables = { "DORBEFEN_BOM1", "DORBEFEN_BOM3", "DORBEFEN_BOM4", "DORBEFEN_BOM5" };

        private static readonly string[] ManufacturingOrderLineTables = { "DORBEFEN_MOR3", "DORBEFEN_MOR1", "DORBEFEN_MOR4", "DORBEFEN_MOR2" };

        /// <summary>Puts the revision on the item's lines of every bill of materials.</summary>
        public CTRecordset UpdateBillOfMaterials(string token, string itemCode, string revision)
        {
            var rs = new CTRecordset(token);
            foreach (string table in BillOfMaterialsLineTables)
            {
                rs.DoQuery("UPDATE \"@" + table + "\" SET \"U_Revision\" = @p1 WHERE \"U_ItemCode\" = @p0", itemCode, revision);
            }
            return rs;
        }

        /// <summary>Puts the revision on the item's lines of the manufacturing orders not finished or closed.</summary>
        public CTRecordset UpdateManufacturingOrders(string token, string itemCode, string revision)
        {
            var rs = new CTRecordset(token);
            foreach (string table in ManufacturingOrderLineTables)
            {
                rs.DoQuery("UPDATE \"@" + table + "\" SET \"U_Revision\" = @p1 WHERE \"U_ItemCode\" = @p0 AND \"DocEntry\" IN " +
                    "(SELECT \"DocEntry\" FROM \"@DORBEFEN_OMOR\" WHERE \"U_Status\" NOT IN ('FI', 'CL'))", itemCode, revision);
            }
            return rs;
        }
    }
}
