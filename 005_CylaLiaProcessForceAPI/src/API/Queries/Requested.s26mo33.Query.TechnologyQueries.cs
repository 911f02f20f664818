using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The SQL text of the orders the manufacturing order can be made for (the parent order selector's
            /// columns): DocEntry, DocNum, U_ItemCode, U_Quantity, U_ParentMorDocNum, U_ParentMorDocEntry, U_Status.
            /// </summary>
            // A judgement: a parent is another order not finished or closed that has the order's item on its item lines.
            public static string GetAvailableParentMors(int docEntry, string itemCode)
            {
                var query = new QueryManager
                {
                    CommandText = "SELECT T0.\"DocEntry\", T0.\"DocNum\", T0.\"U_ItemCode\", T0.\"U_Quantity\", T0.\"U_ParentMorDocNum\", T0.\"U_ParentMorDocEntry\", T0.\"U_Status\" " +
                                  "FROM \"@DORBEFEN_OMOR\" T0 WHERE T0.\"DocEntry\" <> @DocEntry AND T0.\"U_Status\" NOT IN ('FI', 'CL') " +
                                  "AND EXISTS (SELECT 1 FROM \"@DORBEFEN_MOR3\" T1 WHERE T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"U_ItemCode\" = @ItemCode) ORDER BY T0.\"DocNum\""
                };
                query.AddParameter("DocEntry", docEntry);
                query.AddParameter("ItemCode", itemCode ?? string.Empty);
                return query.GetPreparedSQL();
            }

            /// <summary>The codes of the phantom bills of materials: the bills of items marked phantom (OITM.Phantom).</summary>
            public static List<string> GetCodesForBomPhantoms(string token)
            {
                var codes = new List<string>();
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"OITM\" T1 ON T1.\"ItemCode\" = T0.\"U_ItemCode\" WHERE T1.\"Phantom\" = 'Y'");
                    for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                        codes.Add(rs.Fields.Item("Code").Value.ToString());
                }
                return codes;
            }

            /// <summary>
            /// The SQL text of the open sales order lines of the items the orders given make (GetItemCodesForSalesOrdersForMORs),
            /// ending in its WHERE clause (callers add conditions on the sales order t0): DocEntry, DocNum, LineNum, ItemCode,
            /// Dscription, Quantity, InvQty, WhsCode and Line (the line's visual number), as the order screen's sales order lines take them.
            /// </summary>
            public static string GetAvailableSalesOrdersForMORs(List<int> mors)
            {
                var query = new QueryManager();
                var names = new List<string>();
                using (CTRecordset items = GetItemCodesForSalesOrdersForMORs(string.Empty, mors))
                    for (; !items.EoF; items.MoveNext())
                    {
                        query.AddParameter("I" + names.Count, items.Fields.Item("ItemCode").Value.ToString());
                        names.Add("@I" + names.Count);
                    }
                query.CommandText = "SELECT t0.\"DocEntry\", t0.\"DocNum\", t1.\"LineNum\", t1.\"ItemCode\", t1.\"Dscription\", t1.\"Quantity\", t1.\"InvQty\", t1.\"WhsCode\", t1.\"VisOrder\" + 1 AS \"Line\" " +
                                    "FROM \"ORDR\" t0 INNER JOIN \"RDR1\" t1 ON t1.\"DocEntry\" = t0.\"DocEntry\" WHERE t0.\"DocStatus\" = 'O' AND t1.\"LineStatus\" = 'O' AND t1.\"ItemCode\" IN (" +
                                    (names.Count == 0 ? "NULL" : string.Join(", ", names)) + ")";
                return query.GetPreparedSQL();
            }

            /// <summary>The resources of a bill of materials' routing operation of every resource type (the order screen's resource lists).</summary>
            public static CTRecordset GetAlternativeResourcesGant(string token, string bomCode, string revCode, int rtgOprCode, string rtgCode, string oprCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"U_RscCode\", T0.\"U_RscType\" FROM \"@DORBEFEN_BOM16\" T0 WHERE T0.\"U_BomCode\" = @p0 AND T0.\"U_RevCode\" = @p1 " +
                    "AND T0.\"U_RtgOprCode\" = @p2 AND T0.\"U_RtgCode\" = @p3 AND T0.\"U_OprCode\" = @p4 ORDER BY T0.\"U_LineNum\"",
                    bomCode, revCode, rtgOprCode, rtgCode, oprCode);
                return rs;
            }
        }
    }
}
