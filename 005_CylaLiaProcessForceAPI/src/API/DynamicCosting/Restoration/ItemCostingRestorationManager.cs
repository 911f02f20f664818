using CylaLia.ProcessForce.API.Documents.Costing;

namespace CylaLia.ProcessForce.API.DynamicCosting.Restoration
{
    /// <summary>What the screens ask of the item costing restoration: whether item cost is kept per warehouse.</summary>
    public partial class ItemCostingRestorationManager
    {
        /// <summary>Whether the company keeps an item's cost per warehouse (the costing tools' setting).</summary>
        public static bool IsItemCostManagedByWarehouses
        {
            get { return CostingTools.GetIsItemCostManagedPerWarehouse(); }
        }
    }
}
