namespace CylaLia.ProcessForce.API.DynamicCosting.Synchronization
{
    /// <summary>
    /// Passes the items' costing on to the new costing's data layer. Its callers run it only while that
    /// data layer is ready (the licence server hands out its connection, which the stand-in never does);
    /// no file gives the data layer's costing tables or what goes into them: it refuses.
    /// </summary>
    public partial class ItemCostingDbSynchronizer
    {
        /// <summary>The costing of one item, or of every item when the item code is empty.</summary>
        public static void SynchronizeCosting(string token, string itemCode)
        {
            throw new System.NotSupportedException("The new costing's data layer tables are in no file of the repository.");
        }
    }
}

namespace CylaLia.ProcessForce.API.DynamicCosting.Synchronization
{
    public partial class ItemCostingDbSynchronizer
    {
        private readonly string token;

        public ItemCostingDbSynchronizer(string token)
        {
            this.token = token;
        }

        /// <summary>The item whose costing Execute passes on (every item when empty).</summary>
        public string ItemCode { get; set; }

        /// <summary>Passes the item's costing on, as SynchronizeCosting (refusing while no file gives the data layer).</summary>
        public void Execute()
        {
            SynchronizeCosting(token, ItemCode);
        }
    }
}
