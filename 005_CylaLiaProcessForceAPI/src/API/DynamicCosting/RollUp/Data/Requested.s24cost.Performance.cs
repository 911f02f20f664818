using System;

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
