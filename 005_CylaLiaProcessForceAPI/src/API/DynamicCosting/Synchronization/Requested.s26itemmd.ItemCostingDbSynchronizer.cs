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
