/*
 * Holds a bin's absolute entry and its allocated quantity, and looks up the bin code from the OBIN
 * table by AbsEntry each time BinCode is read.
 */
using CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model
{
    internal class BinUIAllocationBins
    {
        internal int BinAbsEntry { get; set; }

        internal string BinCode
        {
            get {
                // Zero means no bin is set, so an empty code is returned without running a query.
                if (BinAbsEntry == 0)
                    return "";
                return GetBinCode(BinAbsEntry);
            }
        }

        private string GetBinCode(int binAbsEntry)
        {
            return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "OBIN", "BinCode", "AbsEntry", binAbsEntry);
        }

        internal double Allocated { get; set; }
    }
}
