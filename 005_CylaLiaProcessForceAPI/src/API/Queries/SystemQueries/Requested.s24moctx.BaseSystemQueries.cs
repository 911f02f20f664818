using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// The substitutes of a component line for the report of the order's (and the bill of materials')
        /// right-click menu, one row each: the substitute lines of the component's item (@DORBEFEN_SIT1 of its
        /// substitute record) for its revision that name a substitute item, allow the component's kind (U_RplItm,
        /// U_RplCp, U_RplSc for an item, co-product or scrap line) and are valid on the date (an empty bound is
        /// open), less those the product's bill configuration (@DORBEFEN_SIT2 of the line, by product item and
        /// revision) disables; the configuration's ratio, when set, replaces the line's. Columns: SubstituteCode,
        /// SubstituteName, SubstituteRevCode, ValidFrom, ValidTo, Ratio, InStock (the substitute's on hand in the
        /// warehouse given), RequiredQuantity (the order line's planned quantity, U_Result of the line numbered
        /// so in the order given, times the ratio; 0 without such a line) and Remarks.
        /// </summary>
        public CTRecordset GetSubstituteItemsForReport(string token, string itemCode, string revision, string productItemCode,
            string productRevision, DateTime date, int docEntry, ManufacturingComponentType componentType, int lineNumber, string warehouse)
        {
            string replaceField = componentType == ManufacturingComponentType.CoProduct ? "U_RplCp"
                : componentType == ManufacturingComponentType.Scrap ? "U_RplSc" : "U_RplItm";
            string lineTable = componentType == ManufacturingComponentType.CoProduct ? "@DORBEFEN_MOR1"
                : componentType == ManufacturingComponentType.Scrap ? "@DORBEFEN_MOR4" : "@DORBEFEN_MOR3";
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT R.\"SubstituteCode\", R.\"SubstituteName\", R.\"SubstituteRevCode\", R.\"ValidFrom\", R.\"ValidTo\", R.\"Ratio\", " +
                "COALESCE((SELECT W.\"OnHand\" FROM \"OITW\" W WHERE W.\"ItemCode\" = R.\"SubstituteCode\" AND W.\"WhsCode\" = @p5), 0) AS \"InStock\", " +
                "COALESCE((SELECT L.\"U_Result\" FROM \"" + lineTable + "\" L WHERE L.\"DocEntry\" = @p6 AND L.\"U_LineNum\" = @p7), 0) * R.\"Ratio\" AS \"RequiredQuantity\", " +
                "R.\"Remarks\" FROM (" +
                "SELECT T1.\"U_SItemCode\" AS \"SubstituteCode\", I.\"ItemName\" AS \"SubstituteName\", T1.\"U_SRevision\" AS \"SubstituteRevCode\", " +
                "T1.\"U_ValidFrom\" AS \"ValidFrom\", T1.\"U_ValidTo\" AS \"ValidTo\", " +
                "COALESCE(NULLIF(T2.\"U_Ratio\", 0), T1.\"U_Ratio\") AS \"Ratio\", T1.\"U_Remarks\" AS \"Remarks\", T1.\"LineId\" " +
                "FROM \"@DORBEFEN_SIT1\" T1 " +
                "LEFT JOIN \"OITM\" I ON I.\"ItemCode\" = T1.\"U_SItemCode\" " +
                "LEFT JOIN \"@DORBEFEN_SIT2\" T2 ON T2.\"Code\" = T1.\"Code\" AND T2.\"U_ParentLineNo\" = CAST(T1.\"LineId\" AS VARCHAR(20)) " +
                "AND T2.\"U_BomCode\" = @p2 AND T2.\"U_BomRevCode\" = @p3 " +
                "WHERE T1.\"Code\" = @p0 AND T1.\"U_Revision\" = @p1 AND COALESCE(T1.\"U_SItemCode\", '') <> '' " +
                "AND T1.\"" + replaceField + "\" = 'Y' AND COALESCE(T2.\"U_DisableSubs\", 'N') <> 'Y' " +
                "AND (T1.\"U_ValidFrom\" IS NULL OR T1.\"U_ValidFrom\" <= @p4) AND (T1.\"U_ValidTo\" IS NULL OR T1.\"U_ValidTo\" >= @p4)" +
                ") R ORDER BY R.\"LineId\"",
                itemCode, revision ?? string.Empty, productItemCode, productRevision ?? string.Empty, date.Date, warehouse ?? string.Empty, docEntry, lineNumber);
            return rs;
        }
    }
}
