using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>
        /// The item's stock per warehouse (OITW): WhsCode, InStock, Commited, Ordered and OnPick (0:
        /// no picking is kept here). Stock is kept per item, so every revision shows the item's stock.
        /// </summary>
        public CTRecordset GetWarehouseQuantitiesForItem(string token, string itemCode, string revision)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"WhsCode\", CAST(\"OnHand\" AS FLOAT) AS \"InStock\", CAST(\"IsCommited\" AS FLOAT) AS \"Commited\", " +
                "CAST(\"OnOrder\" AS FLOAT) AS \"Ordered\", CAST(0 AS FLOAT) AS \"OnPick\" FROM \"OITW\" WHERE \"ItemCode\" = @p0 ORDER BY \"WhsCode\"",
                itemCode);
            return rs;
        }
    }
}
