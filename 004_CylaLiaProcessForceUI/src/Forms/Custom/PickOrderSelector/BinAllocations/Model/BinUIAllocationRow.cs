/*
 * Represents one picked batch, serial or document row and the bins its quantity is spread over;
 * the totals are recomputed from BinAllocations on every read.
 */
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations.Model
{
    [Log]
    internal class BinUIAllocationRow
    {
        internal BinUIAllocationRow()
        {
            BinAllocations = new List<BinUIAllocationBins>();
        }

        internal string BatchSerialorDocNum { get; set; }
        internal string WhsCode { get; set; }
        internal string ItemNo { get; set; }
        internal double Quantity { get; set; }
        internal double TotalAllocated => BinAllocations.Sum(b => b.Allocated);
        /// <summary>
        /// For example, Quantity 10 with allocations of 4 and 3 gives 3, and it goes negative if
        /// the allocations exceed Quantity.
        /// </summary>
        internal double RemainingQuantity => Quantity - TotalAllocated;

        internal int LineNum { get; set; }

        internal List<BinUIAllocationBins> BinAllocations { get; private set; }
    }
}
