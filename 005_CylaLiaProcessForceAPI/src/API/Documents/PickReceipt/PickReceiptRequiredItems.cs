using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    public partial interface IPickReceiptRequiredItems
    {
        /// <summary>Allocates the line's picked lines that have no bin allocation yet to the default bin (see PickReceiptRequiredItems).</summary>
        void CreateDefaultBinAllocation();
    }

    public partial class PickReceiptRequiredItems
    {
        /// <summary>
        /// For the line (the current one of the collection): each of its picked lines (U_ReqItmLn)
        /// that has no bin allocation yet (U_SnAndBnLine naming the picked line) gets one
        /// allocation of its whole quantity to the item's default bin in the line's destination
        /// warehouse (the item's own there, else its item group's, else the warehouse's). Nothing when the warehouse
        /// manages no bin locations or no default bin is set.
        /// </summary>
        public void CreateDefaultBinAllocation()
        {
            var receipt = (IPickReceipt)MasterBean;
            string token = MasterBean.Token;
            string itemCode = U_ItemCode;
            string whsCode = U_DstWhsCode;
            int lineNum = ((IPickReceiptRequiredItems)this).U_LineNum;
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(whsCode) || !ItemUtils.CkeckBinEbabledWarehouse(token, whsCode))
                return;
            int bin = DefaultBin(token, itemCode, whsCode);
            if (bin <= 0)
                return;

            IPickReceiptBinAllocations allocations = receipt.BinAllocations;
            foreach (IPickReceiptPickedItems picked in receipt.PickedItems.Where(p => p.U_ReqItmLn == lineNum && ((PickReceiptPickedItems)p).IsRowFilled()).ToList())
            {
                int pickedLine = picked.U_LineNum;
                if (allocations.Any(a => a.U_BinAbsEntry != 0 && a.U_SnAndBnLine == pickedLine))
                    continue;
                // A trailing empty allocation line is filled; after a filled one a line is added.
                if (allocations.Count > 0)
                {
                    allocations.SetCurrentLine(allocations.Count - 1);
                    if (allocations.U_BinAbsEntry != 0)
                        allocations.Add();
                }
                allocations.U_BinAbsEntry = bin;
                allocations.U_SnAndBnLine = pickedLine;
                allocations.U_Quantity = picked.U_Quantity;
            }
        }

        /// <summary>The item's default bin in the warehouse: its own there, else its item group's there, else the warehouse's.</summary>
        private static int DefaultBin(string token, string itemCode, string whsCode)
        {
            int bin = QueryManager.ExecuteSimpleQuery<int?>(token, "OITW", "DftBinAbs", new[] { "ItemCode", "WhsCode" }, new object[] { itemCode, whsCode }) ?? 0;
            if (bin <= 0)
            {
                int? group = QueryManager.ExecuteSimpleQuery<int?>(token, "OITM", "ItmsGrpCod", "ItemCode", itemCode);
                if (group.HasValue)
                    bin = QueryManager.ExecuteSimpleQuery<int?>(token, "OIGW", "DftBinAbs", new[] { "ItmsGrpCod", "WhsCode" }, new object[] { group.Value, whsCode }) ?? 0;
            }
            if (bin <= 0)
                bin = QueryManager.ExecuteSimpleQuery<int?>(token, "OWHS", "DftBinAbs", "WhsCode", whsCode) ?? 0;
            return bin;
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    public partial interface IPickReceiptRequiredItems
    {
        /// <summary>The DocEntry of the pick receipt the line belongs to.</summary>
        int DocEntry { get; }
    }

    public partial class PickReceiptRequiredItems
    {
        public int DocEntry
        {
            get { return ((IPickReceipt)MasterBean).DocEntry; }
        }

        /// <summary>The pick receipt the line belongs to.</summary>
        public UDOBean BaseUdo
        {
            get { return MasterBean; }
        }

        /// <summary>
        /// Brings the bin allocations of the line (the current one of the collection) in step with its
        /// picked lines, after these were generated or edited: allocations naming a picked line that is
        /// gone are dropped; a picked line allocated more than its quantity gives the surplus back from
        /// its last allocations; what is left unallocated goes to the item's default bin in the
        /// destination warehouse (as CreateDefaultBinAllocation). Without bin locations in that warehouse
        /// the line's picked lines keep no allocation.
        /// </summary>
        // A judgement: no file gives the rule; the callers generate or edit picked lines, call this and
        // show the document again, expecting each picked line's quantity in bins.
        public void SetBinAllocations()
        {
            var receipt = (IPickReceipt)MasterBean;
            int lineNum = ((IPickReceiptRequiredItems)this).U_LineNum;
            var allocations = (PickReceiptBinAllocations)receipt.BinAllocations;
            var pickedLines = receipt.PickedItems.Where(p => ((PickReceiptPickedItems)p).IsRowFilled()).ToList();
            bool binWarehouse = !string.IsNullOrEmpty(U_DstWhsCode) && ItemUtils.CkeckBinEbabledWarehouse(MasterBean.Token, U_DstWhsCode);

            for (int i = allocations.Count - 1; i >= 0; i--)
            {
                allocations.SetCurrentLine(i);
                if (!allocations.IsRowFilled())
                    continue;
                var picked = pickedLines.FirstOrDefault(p => p.U_LineNum == allocations.U_SnAndBnLine);
                if (picked == null || picked.U_ReqItmLn == lineNum && !binWarehouse)
                    allocations.DelRowAtPos(i);
            }
            if (!binWarehouse)
                return;
            int bin = DefaultBin(MasterBean.Token, U_ItemCode, U_DstWhsCode);
            foreach (IPickReceiptPickedItems picked in pickedLines.Where(p => p.U_ReqItmLn == lineNum))
            {
                double left = picked.U_Quantity;
                int onDefault = -1;
                for (int i = 0; i < allocations.Count; i++)
                {
                    allocations.SetCurrentLine(i);
                    if (!allocations.IsRowFilled() || allocations.U_SnAndBnLine != picked.U_LineNum)
                        continue;
                    if (left <= 0)
                    {
                        allocations.DelRowAtPos(i--);
                        continue;
                    }
                    if (allocations.U_Quantity > left)
                        allocations.U_Quantity = left;
                    left -= allocations.U_Quantity;
                    if (allocations.U_BinAbsEntry == bin)
                        onDefault = i;
                }
                if (left <= 0 || bin <= 0)
                    continue;
                if (onDefault >= 0)
                {
                    allocations.SetCurrentLine(onDefault);
                    allocations.U_Quantity += left;
                    continue;
                }
                if (allocations.Count > 0)
                {
                    allocations.SetCurrentLine(allocations.Count - 1);
                    if (allocations.IsRowFilled())
                        allocations.Add();
                }
                allocations.U_BinAbsEntry = bin;
                allocations.U_SnAndBnLine = picked.U_LineNum;
                allocations.U_Quantity = left;
            }
        }

        /// <summary>
        /// The line's receipt price (U_Price): the item's average price in the line's destination
        /// warehouse (OITW.AvgPrice); unchanged when the item has no such row.
        /// </summary>
        // A judgement: no file gives the price; the screens ask before a new destination warehouse
        // changes it, so it follows the item's cost there.
        public void UpdateReciptPrice()
        {
            if (string.IsNullOrEmpty(U_ItemCode) || string.IsNullOrEmpty(U_DstWhsCode))
                return;
            double? price = QueryManager.ExecuteSimpleQuery<double?>(MasterBean.Token, "OITW", "AvgPrice", new[] { "ItemCode", "WhsCode" }, new object[] { U_ItemCode, U_DstWhsCode });
            if (price.HasValue)
                U_Price = price.Value;
        }
    }
}
