using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The substitutes of an item line of a manufacturing order (@DORBEFEN_MOR3 by DocEntry and
            /// U_LineNum): the item's substitute lines (@DORBEFEN_SIT1) for its revision (or none) that
            /// replace an item (U_RplItm Y) and are valid on the date, with the setting of the order's
            /// product bill (item and revision; @DORBEFEN_SIT2) for the line disabling it or setting its
            /// ratio, as API.Tools.SubstituteTools reads them. Columns: SubstituteCode, SubstituteRevCode,
            /// Ratio (1 where none is set), InStock (in the warehouse given), RequiredQuantity (the line's
            /// U_Result times the ratio).
            /// </summary>
            public static CTRecordset GetSubstituteItems(string token, string itemCode, string revision, string productCode, string productRevision, DateTime date, int baseEntry, int baseLineNo, string whsCode)
            {
                const string ratio = "CASE WHEN IFNULL(CASE WHEN T2.\"U_BomCode\" IS NULL THEN T1.\"U_Ratio\" ELSE T2.\"U_Ratio\" END, 0) <= 0 THEN 1 ELSE CASE WHEN T2.\"U_BomCode\" IS NULL THEN T1.\"U_Ratio\" ELSE T2.\"U_Ratio\" END END";
                var query = new QueryManager
                {
                    CommandText = "SELECT T1.\"U_SItemCode\" AS \"SubstituteCode\", T1.\"U_SRevision\" AS \"SubstituteRevCode\", " + ratio + " AS \"Ratio\", " +
                                  "IFNULL((SELECT W.\"OnHand\" FROM \"OITW\" W WHERE W.\"ItemCode\" = T1.\"U_SItemCode\" AND W.\"WhsCode\" = @WhsCode), 0) AS \"InStock\", " +
                                  "IFNULL((SELECT M.\"U_Result\" FROM \"@DORBEFEN_MOR3\" M WHERE M.\"DocEntry\" = @BaseEntry AND M.\"U_LineNum\" = @BaseLine), 0) * " + ratio + " AS \"RequiredQuantity\" " +
                                  "FROM \"@DORBEFEN_SIT1\" T1 " +
                                  "LEFT JOIN \"@DORBEFEN_SIT2\" T2 ON T2.\"Code\" = T1.\"Code\" AND T2.\"U_ParentLineNo\" = CAST(T1.\"U_LineNum\" AS VARCHAR(20)) " +
                                  "AND T2.\"U_BomCode\" = @BomCode AND IFNULL(T2.\"U_BomRevCode\", '') IN ('', @BomRevCode) " +
                                  "AND (T2.\"U_ValidFrom\" IS NULL OR T2.\"U_ValidFrom\" <= @Date) AND (T2.\"U_ValidTo\" IS NULL OR T2.\"U_ValidTo\" >= @Date) " +
                                  "WHERE T1.\"Code\" = @ItemCode AND IFNULL(T1.\"U_Revision\", '') IN ('', @Revision) AND IFNULL(T1.\"U_RplItm\", 'Y') = 'Y' " +
                                  "AND IFNULL(T1.\"U_SItemCode\", '') <> '' AND (T2.\"U_BomCode\" IS NULL OR IFNULL(T2.\"U_DisableSubs\", 'N') <> 'Y') " +
                                  "AND (T1.\"U_ValidFrom\" IS NULL OR T1.\"U_ValidFrom\" <= @Date) AND (T1.\"U_ValidTo\" IS NULL OR T1.\"U_ValidTo\" >= @Date) " +
                                  "ORDER BY T1.\"U_LineNum\""
                };
                query.AddParameter("WhsCode", whsCode ?? string.Empty);
                query.AddParameter("BaseEntry", baseEntry);
                query.AddParameter("BaseLine", baseLineNo);
                query.AddParameter("BomCode", productCode ?? string.Empty);
                query.AddParameter("BomRevCode", productRevision ?? string.Empty);
                query.AddParameter("Date", date.Date);
                query.AddParameter("ItemCode", itemCode ?? string.Empty);
                query.AddParameter("Revision", revision ?? string.Empty);
                return query.Execute(token);
            }
        }
    }
}
