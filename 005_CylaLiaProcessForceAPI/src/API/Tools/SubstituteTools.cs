using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Queries;

namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>
    /// Substitutes of a manufacturing order component line (the base line of a pick order or pick
    /// receipt line), as the pick screens offer them in their substitute selector.
    /// </summary>
    public static class SubstituteTools
    {
        /// <summary>One row of the substitute selector.</summary>
        public class Substitute
        {
            public string ItemCode { get; set; }
            public string RevisionCode { get; set; }
            public string Type { get; set; }
            public double Ratio { get; set; }
            public double InStock { get; set; }
            public double RequiredQuantity { get; set; }
            public string WarehouseCode { get; set; }

            public Substitute(string itemCode, string revCode, string type, double ratio, double inStock, double reqQty)
            {
                ItemCode = itemCode;
                RevisionCode = revCode;
                Type = type;
                Ratio = ratio;
                InStock = inStock;
                RequiredQuantity = reqQty;
                WarehouseCode = "";
            }
        }

        /// <summary>
        /// The component of the manufacturing order line (item, revision, required quantity, warehouse) and its
        /// stock in that warehouse; the item code stays empty when the line is not found.
        /// </summary>
        public static Substitute GetOriginalItemData(string token, int baseEntry, int baseLineNo, string baseRef)
        {
            var original = new Substitute("", "", Translation.GetTranslatedMessage("DORBEFEN_DataSelector_Substitute_OriginalType"), 1, 0, 0);
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T0.\"U_ItemCode\", T0.\"U_Revision\", T0.\"U_Result\", T0.\"U_WhsCode\", COALESCE(T1.\"OnHand\", 0) AS \"OnHand\" " +
                    "FROM \"@DORBEFEN_MOR3\" T0 LEFT JOIN \"OITW\" T1 ON T1.\"ItemCode\" = T0.\"U_ItemCode\" AND T1.\"WhsCode\" = T0.\"U_WhsCode\" " +
                    "WHERE T0.\"DocEntry\" = @p0 AND T0.\"LineId\" = @p1", baseEntry, baseLineNo);
                if (rs.RecordCount == 1)
                {
                    original.ItemCode = Convert.ToString(rs.Fields.Item("U_ItemCode").Value);
                    original.RevisionCode = Convert.ToString(rs.Fields.Item("U_Revision").Value);
                    original.RequiredQuantity = Convert.ToDouble(rs.Fields.Item("U_Result").Value);
                    original.WarehouseCode = Convert.ToString(rs.Fields.Item("U_WhsCode").Value);
                    original.InStock = Convert.ToDouble(rs.Fields.Item("OnHand").Value);
                }
            }
            return original;
        }

        /// <summary>The manufacturing order's header item and revision; both empty unless the order is found.</summary>
        public static Tuple<string, string> GetBaseDocumentData(string token, int baseEntry)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"U_ItemCode\", \"U_Revision\" FROM \"@DORBEFEN_OMOR\" WHERE \"DocEntry\" = @p0", baseEntry);
                if (rs.RecordCount != 1)
                    return Tuple.Create("", "");
                return Tuple.Create(Convert.ToString(rs.Fields.Item("U_ItemCode").Value), Convert.ToString(rs.Fields.Item("U_Revision").Value));
            }
        }

        /// <summary>The substitutes of the original item valid today for the order's item and revision.</summary>
        public static List<Substitute> GetSubstituteData(string token, Substitute original, string itemCode, string revisionCode, int baseEntry, int baseLineNo, string baseRef)
        {
            var substitutes = new List<Substitute>();
            string substituteType = Translation.GetTranslatedMessage("DORBEFEN_DataSelector_Substitute_SubstituteType");
            using (var rs = Query.SystemQueries.GetSubstituteItems(token, original.ItemCode, original.RevisionCode, itemCode, revisionCode, DateTime.Today, baseEntry, baseLineNo, original.WarehouseCode))
            {
                while (!rs.EoF)
                {
                    substitutes.Add(new Substitute(Convert.ToString(rs.Fields.Item("SubstituteCode").Value), Convert.ToString(rs.Fields.Item("SubstituteRevCode").Value), substituteType,
                        Convert.ToDouble(rs.Fields.Item("Ratio").Value), Convert.ToDouble(rs.Fields.Item("InStock").Value), Convert.ToDouble(rs.Fields.Item("RequiredQuantity").Value)));
                    rs.MoveNext();
                }
            }
            return substitutes;
        }
    }
}
