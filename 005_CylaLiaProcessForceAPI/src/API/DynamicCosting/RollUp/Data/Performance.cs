using System;

namespace CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data
{
    /// <summary>How long (in milliseconds) each step of a cost roll-up run took: loading its data, the
    /// calculation, preparing and saving the results, and the whole run.</summary>
    public partial class Performance
    {
        public long ItemsInitializationTime { get; set; }
        public long CostDetailsInitializationTime { get; set; }
        public long RolledCostsInitializationTime { get; set; }
        public long RawMaterialsInitializationTime { get; set; }
        public long CoproductsInitializationTime { get; set; }
        public long ScrapsInitializationTime { get; set; }
        public long CoproductsCostingInitializationTime { get; set; }
        public long ScrapsCostingInitializationTime { get; set; }
        public long RoutingsInitializationTime { get; set; }
        public long OperationsInitializationTime { get; set; }
        public long ResourcesInitializationTime { get; set; }
        public long ResourceDetailsInitializationTime { get; set; }
        public long ResourceDetailsCostsInitializationTime { get; set; }
        public long CalculationTime { get; set; }
        public long DataPreparingTime { get; set; }
        public long DataSavingTime { get; set; }
        public long TotalTime { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data
{
    public partial class Performance
    {
        /// <summary>The memory in use (bytes) before and after a roll-up's operations.</summary>
        public static long MemoryBeforeOperations { get; private set; }

        public static long MemoryAfterOperations { get; private set; }

        public static void MeasureMemoryBeforeOperations()
        {
            MemoryBeforeOperations = GC.GetTotalMemory(false);
        }

        public static void MeasureMemoryAfterOperations()
        {
            MemoryAfterOperations = GC.GetTotalMemory(false);
        }
    }
}
