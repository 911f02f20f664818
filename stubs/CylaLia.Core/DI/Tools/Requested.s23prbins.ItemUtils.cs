// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// bin locations of an item in a warehouse, as the client records them per bin (OIBQ).
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>
        /// The AbsEntry of the bin the item last went into in the warehouse (its newest bin
        /// quantity record); 0 when it never lay in a bin there.
        /// </summary>
        public static int GetItemLastBinLocation(string token, string itemCode, string whsCode)
        {
            var bins = GetItemBins(token, itemCode, whsCode, false, "\"AbsEntry\" DESC");
            return bins.Count == 0 ? 0 : bins[0];
        }

        /// <summary>The bins holding the item in the warehouse now, the fullest first.</summary>
        public static List<int> GetItemCurrentBinLocation(string token, string itemCode, string whsCode)
        {
            return GetItemBins(token, itemCode, whsCode, true, "\"OnHandQty\" DESC, \"BinAbs\"");
        }

        /// <summary>
        /// The bins holding the item in the warehouse now or before (empty now), the fullest first.
        /// </summary>
        public static List<int> GetItemCurrentAndHistoricalBinLocation(string token, string itemCode, string whsCode)
        {
            return GetItemBins(token, itemCode, whsCode, false, "\"OnHandQty\" DESC, \"BinAbs\"");
        }

        private static List<int> GetItemBins(string token, string itemCode, string whsCode, bool onHandOnly, string order)
        {
            var bins = new List<int>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"BinAbs\" FROM \"OIBQ\" WHERE \"ItemCode\" = @p0 AND \"WhsCode\" = @p1"
                    + (onHandOnly ? " AND \"OnHandQty\" > 0" : "") + " ORDER BY " + order, itemCode, whsCode);
                while (!rs.EoF)
                {
                    int bin = Convert.ToInt32(rs.Fields.Item(0).Value);
                    if (!bins.Contains(bin))
                        bins.Add(bin);
                    rs.MoveNext();
                }
            }
            return bins;
        }
    }
}
