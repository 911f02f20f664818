using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Costing.Synchronization
{
    public partial class ItemGroupDataSynchronizer
    {
        /// <summary>The costing of the item's group (OITM ItmsGrpCod), passed on as for the group itself.</summary>
        public ItemGroupDataSynchronizer(string token, string itemCode)
            : this(token, QueryManager.ExecuteSimpleQuery<int>(token, "OITM", "ItmsGrpCod", "ItemCode", itemCode))
        {
        }
    }
}
