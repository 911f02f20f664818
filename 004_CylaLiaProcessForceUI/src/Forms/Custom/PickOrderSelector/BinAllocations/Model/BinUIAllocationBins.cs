/*
 * Describes one bin as a pick candidate: its AbsEntry key, its code and alternative sort code read
 * lazily from the OBIN table, and the quantities in the warehouse and already allocated.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations.Model
{
    using CylaLia.Core.DI.Database;

    internal class BinUIAllocationBins
    {
        private string _binCode = "";

        private string _altBinSortCode = "";

        private int _binAbsEntry;

        internal int BinAbsEntry
        {
            get
            {
                return _binAbsEntry;
            }

            set
            {
                // Changing the key clears both cached strings, so the next read of BinCode or
                // AlternativeBinSortcode queries again for the new bin.
                _binAbsEntry = value;
                _binCode = "";
                _altBinSortCode = "";
            }
        }

        internal string BinCode
        {
            get
            {
                // The cache test is emptiness, so a bin whose stored value is empty is queried
                // again on every read.
                if (string.IsNullOrEmpty(_binCode))
                {
                    _binCode = GetBinCode(BinAbsEntry);
                }

                return _binCode;
            }
        }

        internal string AlternativeBinSortcode
        {
            get
            {
                if (string.IsNullOrEmpty(_altBinSortCode))
                {
                    _altBinSortCode = GetAlternateBinSortCode(BinAbsEntry);
                }

                return _altBinSortCode;
            }
        }

        private string GetAlternateBinSortCode(int binAbsEntry)
        {
            return QueryManager.ExecuteSimpleQuery<string>(
                "",
                "OBIN",
                "AltSortCod",
                "AbsEntry",
                binAbsEntry);
        }

        private string GetBinCode(int binAbsEntry)
        {
            return QueryManager.ExecuteSimpleQuery<string>(
                "",
                "OBIN",
                "BinCode",
                "AbsEntry",
                binAbsEntry);
        }

        internal double Allocated { get; set; }

        internal double InWarehouse { get; set; }

        internal double Available
        {
            get
            {
                var result = InWarehouse - Allocated;

                // Floored at zero: 5 in the warehouse with 8 allocated gives 0, not -3.
                return result < 0 ? 0 : result;
            }
        }
    }
}
