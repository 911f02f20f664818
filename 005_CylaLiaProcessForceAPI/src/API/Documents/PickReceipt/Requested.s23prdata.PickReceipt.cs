using System;
using System.Linq;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    public partial class PickReceipt
    {
        /// <summary>
        /// Checks each required line of a serial or batch managed item: its picked quantity must equal
        /// the quantities of its picked lines (those pointing to it by U_ReqItmLn) not yet receipted.
        /// A mismatch throws SerialNumberQuantityMissMatchException or BatchNumberQuantityMissMatchException,
        /// on which the screen opens the line's selector.
        /// </summary>
        // A judgement: the sums are those the pick receipt helper compares when it generates picked lines.
        public void ValidatePickedItemsQuantity()
        {
            var picked = PickedItems.Where(p => ((PickReceiptPickedItems)p).IsRowFilled()).ToList();
            foreach (IPickReceiptRequiredItems line in RequiredItems)
            {
                if (string.IsNullOrEmpty(line.U_ItemCode))
                    continue;
                string manageType = ItemUtils.GetItemManageType(Token, line.U_ItemCode);
                if (manageType != "S" && manageType != "B")
                    continue;
                decimal sum = picked.Where(p => p.U_ReqItmLn == line.U_LineNum && !"Y".Equals(p.U_Receipted, StringComparison.InvariantCultureIgnoreCase)).Sum(p => (decimal)p.U_Quantity);
                if (sum == (decimal)line.U_PickedQty)
                    continue;
                string message = string.Format("Line {0}, item {1}: the picked {2} numbers' quantity {3} does not match the picked quantity {4}.",
                    line.U_LineNum, line.U_ItemCode, manageType == "S" ? "serial" : "batch", sum, line.U_PickedQty);
                if (manageType == "S")
                    throw new SerialNumberQuantityMissMatchException(message);
                throw new BatchNumberQuantityMissMatchException(message);
            }
        }
    }
}
