using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    public partial class PickReceipt
    {
        /// <summary>
        /// The receipt's lines against the maximum stock of their items in their destination warehouses
        /// (OITW.MaxStock, where one is set): a warning for each item and warehouse whose stock on hand
        /// and the receipt's picked quantities there would exceed it. The screen asks about each warning
        /// before it saves.
        /// </summary>
        // A judgement: no file names the limit; the client's warehouse maximum is the inventory limit the
        // item keeps, and the receipt's picked quantities (summed per item and warehouse) are what it adds.
        public Result ValidateInventoryLimit()
        {
            var result = new Result();
            var added = new Dictionary<Tuple<string, string>, double>();
            foreach (IPickReceiptRequiredItems line in RequiredItems)
            {
                if (string.IsNullOrEmpty(line.U_ItemCode) || string.IsNullOrEmpty(line.U_DstWhsCode) || line.U_PickedQty <= 0)
                    continue;
                var key = Tuple.Create(line.U_ItemCode, line.U_DstWhsCode);
                double quantity;
                added.TryGetValue(key, out quantity);
                added[key] = quantity + line.U_PickedQty;
            }
            foreach (var pair in added)
            {
                var fields = new[] { "ItemCode", "WhsCode" };
                var values = new object[] { pair.Key.Item1, pair.Key.Item2 };
                double max = QueryManager.ExecuteSimpleQuery<double?>(Token, "OITW", "MaxStock", fields, values) ?? 0;
                if (max <= 0)
                    continue;
                double onHand = QueryManager.ExecuteSimpleQuery<double?>(Token, "OITW", "OnHand", fields, values) ?? 0;
                if (onHand + pair.Value > max)
                {
                    result.Add(new Error(string.Format("Item {0}, warehouse {1}: the stock {2} and the received {3} exceed the maximum stock {4}.",
                        pair.Key.Item1, pair.Key.Item2, onHand, pair.Value, max)) { IsWarning = true });
                }
            }
            return result;
        }
    }

    public partial class PickReceiptRequiredItems
    {
        /// <summary>
        /// The name of the branch of the line's destination warehouse (shown, not stored: the line's table
        /// has no branch field); a value set is the one the warehouse gives, so setting it keeps nothing.
        /// </summary>
        public string Branch
        {
            get { return string.IsNullOrEmpty(U_DstWhsCode) ? string.Empty : ItemUtils.GetBranchName(MasterBean.Token, U_DstWhsCode); }
            set { }
        }
    }
}
