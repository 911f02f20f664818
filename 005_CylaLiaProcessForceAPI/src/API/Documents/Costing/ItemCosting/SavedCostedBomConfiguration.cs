namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    /// <summary>The settings a costed bill of materials was calculated with when it was saved to the
    /// item costing (its static information).</summary>
    public partial class SavedCostedBomConfiguration
    {
        public string WarehouseCode { get; set; }
        public string RoutingCode { get; set; }
        public double Quantity { get; set; }
        public double BatchSize { get; set; }
        public double CostCategoryBatchSize { get; set; }
        public double Yield { get; set; }
        public bool WereRealRawMaterialsCostsUsed { get; set; }
        public bool WasFinalGoodRelatedBatchSizeUsed { get; set; }
        public bool WereOwnCoproductsCostsUsed { get; set; }
        public bool WereOwnScrapCostsUsed { get; set; }
    }
}
