// The new costing's restorations that the global menu handler runs (menus DORBEFEN_RestITC, DORBEFEN_RestRCT,
// DORBEFEN_RestROR, DORBEFEN_RestIDT): only while the new costing's data layer is ready, which the licence
// server's stand-in never makes it; no file gives the data layer's costing tables or what goes into them: they refuse.

using System;

namespace CylaLia.ProcessForce.API.DynamicCosting.Restoration
{
    public partial class ItemCostingRestorationManager : IDisposable
    {
        /// <summary>Set while the item details are restored: the item costing then takes nothing from the item details.</summary>
        public static bool SuspendItemCostingRestoration { get; set; }

        public ItemCostingRestorationManager(string token, bool setSystemCostingOnBill)
        {
        }

        public void Initialize()
        {
            throw new NotSupportedException("The new costing's data layer tables are in no file of the repository.");
        }

        public void Restore(bool deleteData)
        {
            throw new NotSupportedException("The new costing's data layer tables are in no file of the repository.");
        }

        public void Dispose()
        {
        }
    }

    public class ResourceCostingRestorationManager : IDisposable
    {
        public void Initialize()
        {
            throw new NotSupportedException("The new costing's data layer tables are in no file of the repository.");
        }

        public void Restore()
        {
            throw new NotSupportedException("The new costing's data layer tables are in no file of the repository.");
        }

        public void Dispose()
        {
        }
    }

    public class ItemRevaluationRestorer
    {
        public void ReadConfiguration()
        {
            throw new NotSupportedException("The new costing's data layer tables are in no file of the repository.");
        }

        public bool IsItemRevaluationNeeded()
        {
            throw new NotSupportedException("The new costing's data layer tables are in no file of the repository.");
        }

        public bool Restore()
        {
            throw new NotSupportedException("The new costing's data layer tables are in no file of the repository.");
        }
    }
}
