using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>
    /// Substitutes of a pick order line's item (substitutes object DORBEFEN_Substitute: @DORBEFEN_OSIT
    /// keyed by the item, its revisions' substitutes @DORBEFEN_SIT1 and their bill of materials settings
    /// @DORBEFEN_SIT2), as the pick order screen offers them for a line based on a manufacturing order.
    /// </summary>
    public static class SubstituteTools
    {
        /// <summary>An item that can be issued for a line: the original item or a substitute of it.</summary>
        public class Substitute
        {
            public string ItemCode { get; set; }
            public string RevisionCode { get; set; }
            /// <summary>O: the original item; I: a substitute of the item's revision; B: one whose ratio a bill of materials sets.</summary>
            public string Type { get; set; }
            public double Ratio { get; set; }
            public double InStock { get; set; }
            public double RequiredQuantity { get; set; }
            public string WarehouseCode { get; set; }
        }

        /// <summary>
        /// The base line of a pick order line: for a manufacturing order's item line (reference IT,
        /// @DORBEFEN_MOR3) its item, revision, warehouse, planned quantity and the stock there; an empty
        /// item (ItemCode null) for any other base.
        /// </summary>
        public static Substitute GetOriginalItemData(string token, int baseEntry, int baseLineNo, string baseRef)
        {
            var original = new Substitute { Type = "O", Ratio = 1 };
            if (baseRef != "IT")
                return original;
            var query = new QueryManager
            {
                CommandText = "SELECT T0.\"U_ItemCode\", T0.\"U_Revision\", T0.\"U_WhsCode\", T0.\"U_PlannedQty\" FROM \"@DORBEFEN_MOR3\" T0 " +
                              "WHERE T0.\"DocEntry\" = @DocEntry AND T0.\"U_LineNum\" = @LineNum"
            };
            query.AddParameter("DocEntry", baseEntry);
            query.AddParameter("LineNum", baseLineNo);
            using (CTRecordset rs = query.Execute(token))
            {
                if (rs.RecordCount == 0)
                    return original;
                original.ItemCode = Convert.ToString(rs.Fields.Item("U_ItemCode").Value);
                original.RevisionCode = Convert.ToString(rs.Fields.Item("U_Revision").Value);
                original.WarehouseCode = Convert.ToString(rs.Fields.Item("U_WhsCode").Value);
                original.RequiredQuantity = Convert.ToDouble(rs.Fields.Item("U_PlannedQty").Value);
            }
            original.InStock = InStock(token, original.ItemCode, original.WarehouseCode);
            return original;
        }

        /// <summary>The manufacturing order's product: its item and revision (empty when there is no such order).</summary>
        public static Tuple<string, string> GetBaseDocumentData(string token, int baseEntry)
        {
            string itemCode = QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OMOR", "U_ItemCode", "DocEntry", baseEntry) ?? string.Empty;
            string revision = QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OMOR", "U_Revision", "DocEntry", baseEntry) ?? string.Empty;
            return Tuple.Create(itemCode, revision);
        }

        /// <summary>
        /// The substitutes of the original item for its revision (lines of any revision or of none) that
        /// replace an item (U_RplItm Y) and are valid today, each with the stock in the original's
        /// warehouse and the original's quantity times its ratio. A setting of the product's bill of
        /// materials (item and revision given) for the substitute's line disables it or sets its ratio.
        /// </summary>
        public static List<Substitute> GetSubstituteData(string token, Substitute original, string itemCode, string revisionCode, int baseEntry, int baseLineNo, string baseRef)
        {
            var result = new List<Substitute>();
            var query = new QueryManager
            {
                CommandText = "SELECT T1.\"U_SItemCode\", T1.\"U_SRevision\", T1.\"U_Ratio\", T2.\"U_DisableSubs\", T2.\"U_Ratio\" AS \"BomRatio\", T2.\"U_BomCode\" " +
                              "FROM \"@DORBEFEN_SIT1\" T1 " +
                              "LEFT JOIN \"@DORBEFEN_SIT2\" T2 ON T2.\"Code\" = T1.\"Code\" AND T2.\"U_ParentLineNo\" = CAST(T1.\"U_LineNum\" AS VARCHAR(20)) " +
                              "AND T2.\"U_BomCode\" = @BomCode AND IFNULL(T2.\"U_BomRevCode\", '') IN ('', @BomRevCode) " +
                              "AND (T2.\"U_ValidFrom\" IS NULL OR T2.\"U_ValidFrom\" <= CURRENT_DATE) AND (T2.\"U_ValidTo\" IS NULL OR T2.\"U_ValidTo\" >= CURRENT_DATE) " +
                              "WHERE T1.\"Code\" = @ItemCode AND IFNULL(T1.\"U_Revision\", '') IN ('', @Revision) AND IFNULL(T1.\"U_RplItm\", 'Y') = 'Y' " +
                              "AND (T1.\"U_ValidFrom\" IS NULL OR T1.\"U_ValidFrom\" <= CURRENT_DATE) AND (T1.\"U_ValidTo\" IS NULL OR T1.\"U_ValidTo\" >= CURRENT_DATE) " +
                              "ORDER BY T1.\"U_LineNum\""
            };
            query.AddParameter("BomCode", itemCode ?? string.Empty);
            query.AddParameter("BomRevCode", revisionCode ?? string.Empty);
            query.AddParameter("ItemCode", original.ItemCode);
            query.AddParameter("Revision", original.RevisionCode ?? string.Empty);
            using (CTRecordset rs = query.Execute(token))
            {
                for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                {
                    bool byBom = !string.IsNullOrEmpty(Convert.ToString(rs.Fields.Item("U_BomCode").Value));
                    if (byBom && Convert.ToString(rs.Fields.Item("U_DisableSubs").Value) == "Y")
                        continue;
                    double ratio = Convert.ToDouble(rs.Fields.Item(byBom ? "BomRatio" : "U_Ratio").Value);
                    if (ratio <= 0)
                        ratio = 1;
                    string code = Convert.ToString(rs.Fields.Item("U_SItemCode").Value);
                    result.Add(new Substitute
                    {
                        ItemCode = code,
                        RevisionCode = Convert.ToString(rs.Fields.Item("U_SRevision").Value),
                        Type = byBom ? "B" : "I",
                        Ratio = ratio,
                        RequiredQuantity = original.RequiredQuantity * ratio,
                        WarehouseCode = original.WarehouseCode,
                        InStock = InStock(token, code, original.WarehouseCode)
                    });
                }
            }
            return result.Where(s => !string.IsNullOrEmpty(s.ItemCode)).ToList();
        }

        private static double InStock(string token, string itemCode, string whsCode)
        {
            return QueryManager.ExecuteSimpleQuery<double?>(token, "OITW", "OnHand", new[] { "ItemCode", "WhsCode" }, new object[] { itemCode, whsCode }) ?? 0;
        }
    }
}
