using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Documents.PickOrder.Assigner
{
    /// <summary>An item (or a licence plate item) picked for a required line of a pick order, with its quantity.</summary>
    public class PickedItem
    {
        public string ItemCode { get; set; }
        public bool IsLicensePlate { get; set; }
        public double Quantity { get; set; }
    }

    /// <summary>
    /// Assigns picked items to the required lines of a pick order: each becomes a picked line (table
    /// DORBEFEN_POR2) of its required line and adds its quantity to the line's picked quantity.
    /// </summary>
    public static class PickedItemAssigner
    {
        /// <summary>
        /// Whether the item can be picked for the required line with that line number: the line exists,
        /// is not issued in full, the quantity is above zero, and the item is the line's item or a
        /// licence plate (which carries the line's item).
        /// </summary>
        public static bool ValidatePickedItem(string token, IPickOrder order, int requiredLineNum, PickedItem pickedItem)
        {
            IPickOrderRequiredItems line = order.RequiredItems.FirstOrDefault(l => l.U_LineNum == requiredLineNum);
            if (line == null || pickedItem == null || string.IsNullOrEmpty(pickedItem.ItemCode) || pickedItem.Quantity <= 0)
                return false;
            if (line.U_PlannedQty > 0 && line.U_IssuedQty >= line.U_PlannedQty)
                return false;
            return pickedItem.IsLicensePlate || string.Equals(pickedItem.ItemCode, line.U_ItemCode, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds a picked line for each item, to the required line at the same position of the line
        /// numbers (a licence plate's code in U_LplCode), not issued; with save the pick order is
        /// updated and a refusal throws with the database's message.
        /// </summary>
        public static void AssignPickedItems(IPickOrder order, List<int> requiredLineNums, List<PickedItem> pickedItems, bool save)
        {
            for (int i = 0; i < pickedItems.Count && i < requiredLineNums.Count; i++)
            {
                int lineNum = requiredLineNums[i];
                PickedItem item = pickedItems[i];
                int position = order.RequiredItems.ToList().FindIndex(l => l.U_LineNum == lineNum);
                if (position < 0)
                    throw new ArgumentException(string.Format("The pick order has no line {0}.", lineNum));
                order.RequiredItems.SetCurrentLine(position);

                IPickOrderPickedItems picked = order.PickedItems;
                if (picked.Count > 0)
                {
                    picked.SetCurrentLine(picked.Count - 1);
                    if (((PickOrderPickedItems)picked).IsRowFilled())
                        picked.Add();
                }
                else
                {
                    picked.Add();
                }
                picked.U_ReqItmLn = lineNum;
                picked.U_ItemCode = item.IsLicensePlate ? order.RequiredItems.U_ItemCode : item.ItemCode;
                picked.U_Revision = order.RequiredItems.U_Revision;
                picked.U_LplCode = item.IsLicensePlate ? item.ItemCode : null;
                picked.U_Quantity = item.Quantity;
                picked.U_Issued = "N";
                order.RequiredItems.U_PickedQty += item.Quantity;
            }
            if (save && order.Update() != 0)
                throw new InvalidOperationException(order.ErrorDescription);
        }
    }
}
