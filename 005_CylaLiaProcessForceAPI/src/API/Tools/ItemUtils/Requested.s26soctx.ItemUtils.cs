// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the sales order's
// right-click handler (004 SalesOrderContextMenuEventHandler.2).
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The minimum and maximum order quantity and the order multiple of the item's default revision (left as given when it has none).</summary>
        public static void GetMinMaxQty(string token, string itemCode, ref double minOrderQty, ref double maxOrderQty, ref double orderMultiple)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T1.\"U_MinOrderQty\", T1.\"U_MaxOrderQty\", T1.\"U_OrderMultiple\" FROM \"@DORBEFEN_OIDT\" T0 " +
                    "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Default\" = 'Y'", itemCode);
                if (rs.RecordCount == 0)
                    return;
                minOrderQty = Convert.ToDouble(rs.Fields.Item(0).Value ?? 0);
                maxOrderQty = Convert.ToDouble(rs.Fields.Item(1).Value ?? 0);
                orderMultiple = Convert.ToDouble(rs.Fields.Item(2).Value ?? 0);
            }
        }

        public static partial class Technology
        {
            /// <summary>The top order above the one given, following each order's parent order (U_ParentMorDocEntry); 0 when no order has that DocEntry.</summary>
            public static int GetFirstMor(string token, int docEntry)
            {
                if (QueryManager.ExecuteSimpleQuery<int>(token, "@DORBEFEN_OMOR", "DocEntry", "DocEntry", docEntry) == 0)
                    return 0;
                var seen = new HashSet<int> { docEntry };
                int parent;
                while ((parent = QueryManager.ExecuteSimpleQuery<int>(token, "@DORBEFEN_OMOR", "U_ParentMorDocEntry", "DocEntry", docEntry)) > 0 && seen.Add(parent))
                    docEntry = parent;
                return docEntry;
            }

            /// <summary>
            /// The tree of the order given (a judgement: the order itself, then every order below it by
            /// U_ParentMorDocEntry, level by level), so that the tree stands in for the order; empty when no order has that DocEntry.
            /// </summary>
            public static List<int> GetChildMors(string token, int docEntry)
            {
                var tree = new List<int>();
                if (QueryManager.ExecuteSimpleQuery<int>(token, "@DORBEFEN_OMOR", "DocEntry", "DocEntry", docEntry) == 0)
                    return tree;
                tree.Add(docEntry);
                for (int i = 0; i < tree.Count; i++)
                {
                    using (var rs = new CTRecordset(token))
                    {
                        rs.DoQuery("SELECT \"DocEntry\" FROM \"@DORBEFEN_OMOR\" WHERE \"U_ParentMorDocEntry\" = @p0 ORDER BY \"DocEntry\"", tree[i]);
                        for (int j = 0; j < rs.RecordCount; j++, rs.MoveNext())
                        {
                            int child = Convert.ToInt32(rs.Fields.Item(0).Value);
                            if (!tree.Contains(child))
                                tree.Add(child);
                        }
                    }
                }
                return tree;
            }
        }
    }
}
