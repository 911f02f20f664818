namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.BranchComponents
{
    internal partial class BranchComponentsEventHandler
    {
        /// <summary>The default warehouse of the branch whose row opened the last item list.</summary>
        private string CurrentBranchWarehouseCode { get; set; }

        /// <summary>Whether the company runs continuous (perpetual) inventory, read when the last item list opened.</summary>
        private bool IsContinuousInventory { get; set; }

        /// <summary>A row of the branch components table: the branch, its component and final component items.</summary>
        internal partial class BranchConfiguration
        {
            public string Id { get; set; }
            public string Component { get; set; }
            public string FinalComponent { get; set; }
        }
    }
}
