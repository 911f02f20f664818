using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        public static partial class Technology
        {
            /// <summary>
            /// The quantities of the orders to make for a quantity of the item (written from its
            /// callers: the sales order makes one order per quantity, the scheduling board takes the
            /// first): with split, by the minimum and maximum order quantity of the item's default
            /// revision, as the sales order's own splitter does (a zero limit is unset; a quantity or
            /// remainder under the minimum is raised to it; lots of at most the maximum), else the
            /// quantity as one. ignoreSemiSubordinated is passed on by the board from the
            /// configuration; nothing in the repo tells what it changes here.
            /// </summary>
            public static List<double> GetSubChildQty(string token, string itemCode, double quantity, bool ignoreSemiSubordinated = false, bool split = true)
            {
                var result = new List<double>();
                double min = 0, max = 0;
                if (split)
                {
                    using (var rs = new CTRecordset(token))
                    {
                        rs.DoQuery("SELECT T1.\"U_MinOrderQty\", T1.\"U_MaxOrderQty\" FROM \"@DORBEFEN_OIDT\" T0 " +
                            "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                            "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Default\" = 'Y'", itemCode);
                        if (rs.RecordCount > 0)
                        {
                            min = Convert.ToDouble(rs.Fields.Item(0).Value ?? 0);
                            max = Convert.ToDouble(rs.Fields.Item(1).Value ?? 0);
                        }
                    }
                }
                while (max > 0 && quantity > max)
                {
                    result.Add(max);
                    quantity -= max;
                }
                result.Add(Math.Max(quantity, min));
                return result;
            }
        }
    }
}
