using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    public partial class PickOrderRequiredItems
    {
        /// <summary>
        /// For the line (the current one of the collection): the bin allocations (table DORBEFEN_POR5,
        /// U_SnAndBnLine naming a picked line) of each of its picked lines not issued yet are brought to
        /// that line's quantity: an excess is taken off its last allocations, a shortfall goes to the
        /// item's default bin in the line's source warehouse (an allocation of that bin grows, else one
        /// is added). Nothing when the warehouse manages no bin locations; a shortfall stays when no
        /// default bin is set. A picked line not saved yet (no line number) keeps its bin on the
        /// serials' line (PickOrderSerialNumbers).
        /// </summary>
        public void SetBinAllocations()
        {
            var order = (IPickOrder)MasterBean;
            string token = MasterBean.Token;
            string whsCode = U_SrcWhsCode;
            int lineNum = ((IPickOrderRequiredItems)this).U_LineNum;
            if (string.IsNullOrEmpty(U_ItemCode) || string.IsNullOrEmpty(whsCode) || !ItemUtils.CkeckBinEbabledWarehouse(token, whsCode))
                return;
            int defaultBin = ItemUtils.GetDefaultItemBinLocationForWarehouse(token, whsCode, U_ItemCode);
            var allocations = (PickOrderBinAllocations)order.BinAllocations;

            foreach (IPickOrderPickedItems picked in order.PickedItems.Where(p => p.U_ReqItmLn == lineNum && p.U_Issued != "Y" && ((PickOrderPickedItems)p).IsRowFilled()).ToList())
            {
                int pickedLine = picked.U_LineNum;
                if (pickedLine == 0)
                    continue;
                List<IPickOrderBinAllocations> own = allocations.Childs.Cast<IPickOrderBinAllocations>().Where(a => a.U_SnAndBnLine == pickedLine && a.U_BinAbsEntry != 0).ToList();
                double excess = own.Sum(a => a.U_Quantity) - picked.U_Quantity;
                for (int i = own.Count - 1; i >= 0 && excess > 0; i--)
                {
                    int position = allocations.Childs.IndexOf((PickOrderBinAllocations)own[i]);
                    allocations.SetCurrentLine(position);
                    if (allocations.U_Quantity <= excess)
                    {
                        excess -= allocations.U_Quantity;
                        allocations.DelRowAtPos(position);
                    }
                    else
                    {
                        allocations.U_Quantity -= excess;
                        excess = 0;
                    }
                }
                if (excess >= 0 || defaultBin <= 0)
                    continue;
                IPickOrderBinAllocations onDefault = own.FirstOrDefault(a => a.U_BinAbsEntry == defaultBin);
                if (onDefault != null)
                {
                    allocations.SetCurrentLine(allocations.Childs.IndexOf((PickOrderBinAllocations)onDefault));
                    allocations.U_Quantity -= excess;
                    continue;
                }
                // A trailing empty allocation line is filled; after a filled one a line is added.
                if (allocations.Count > 0)
                {
                    allocations.SetCurrentLine(allocations.Count - 1);
                    if (allocations.U_BinAbsEntry != 0)
                        allocations.Add();
                }
                else
                {
                    allocations.Add();
                }
                allocations.U_BinAbsEntry = defaultBin;
                allocations.U_SnAndBnLine = pickedLine;
                allocations.U_Quantity = -excess;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    public partial class PickOrderRequiredItems
    {
        /// <summary>
        /// The name of the branch of the line's source warehouse (shown, not stored: the line's table
        /// has no branch field); a value set is the one the warehouse gives, so setting it keeps nothing.
        /// </summary>
        public string Branch
        {
            get { return string.IsNullOrEmpty(U_SrcWhsCode) ? string.Empty : ItemUtils.GetBranchName(MasterBean.Token, U_SrcWhsCode); }
            set { }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    public partial interface IPickOrderRequiredItems
    {
        /// <summary>The pick order's DocEntry (the line's document).</summary>
        int DocEntry { get; }
    }

    public partial interface IPickOrderPickedItems
    {
        /// <summary>The pick order's DocEntry (the line's document).</summary>
        int DocEntry { get; }
    }

    public partial class PickOrderRequiredItems
    {
        // Not a field of the line: the document's key (kept out of the field list).
        int IPickOrderRequiredItems.DocEntry { get { return ((IPickOrder)MasterBean).DocEntry; } }

        /// <summary>How the line's item is managed: S by serial numbers, B by batches, N neither.</summary>
        public string GetItemManageType()
        {
            return ItemUtils.GetItemManageType(MasterBean.Token, U_ItemCode);
        }
    }

    public partial class PickOrderPickedItems
    {
        // Not a field of the line: the document's key (kept out of the field list).
        int IPickOrderPickedItems.DocEntry { get { return ((IPickOrder)MasterBean).DocEntry; } }
    }
}
