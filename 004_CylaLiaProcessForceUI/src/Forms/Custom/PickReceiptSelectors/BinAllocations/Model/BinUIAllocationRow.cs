/*
 * Describes one picked batch, serial or document row, with its quantity and the bins it is split
 * across. TotalAllocated and RemainingQuantity are recomputed from BinAllocations on every read,
 * so editing that list changes them at once.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    internal class BinUIAllocationRow
    {
        internal BinUIAllocationRow()
        {
            this.BinAllocations = new List<BinUIAllocationBins>();
        }

        #region Properties
        internal string BatchSerialorDocNum { get; set; }

        internal string WhsCode { get; set; }

        internal string ItemNo { get; set; }

        internal double Quantity { get; set; }

        internal double TotalAllocated
        {
            get
            {
                return this.BinAllocations.Sum(b => b.Allocated);
            }
        }

        internal double RemainingQuantity
        {
            get
            {
                // Quantity 10 with bin allocations of 4 and 3 gives 10 − 7 = 3. With no bins, the
                // sum is 0 and the full quantity remains.
                return this.Quantity - this.TotalAllocated;
            }
        }

        internal int LineNum { get; set; }
        
        internal bool Closed { get; set; }

        internal List<BinUIAllocationBins> BinAllocations { get; private set; }
        #endregion Properties
    }
}
