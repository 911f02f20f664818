using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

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
