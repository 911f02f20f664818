using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.API.Queries.PickAndPack
{
    /// <summary>Queries of the pick order's batch selector (its grids take SQL text).</summary>
    public partial class PickAndPackBaseQuerties
    {
        /// <summary>
        /// The SQL text of the batches of an item in a warehouse that a pick order's line can take: one
        /// row per batch with stock in the warehouse (OBTQ), or, for a bin managed warehouse whose item is
        /// issued primarily by bin locations, per batch and bin with stock (OBBQ). Columns: Batch, SysNum,
        /// BatchQty (in stock), OnPor (on other pick orders' picked lines not issued; per bin, their bin
        /// allocations), AllocQty (committed), SelBtnQty (0), Status, ExpDate, AdmDate, WCoDate and
        /// WExDate (the additional batch details' warning dates), the general settings' U_ManIssType and
        /// U_ManIssVis, BinAbs and BinCode (bins only), and the caller's columns in the {0} slot (OBTN
        /// is T0). A batch whose additional batch details name another revision than the line's is left
        /// out. First expiring first (batches without an expiry date last), then first admitted, then
        /// by system number. The values are written in as SQL literals (braces doubled for the slot).
        /// </summary>
        public static string GetQueryBatchForItemCode(string token, string itemCode, string whsCode, IssuePrimarilyByEnum issuePrimarilyBy, int docEntry, string revision, bool isWhsBinsEnabled)
        {
            bool bins = isWhsBinsEnabled && issuePrimarilyBy == IssuePrimarilyByEnum.ipbBinLocations;
            string onPor = bins
                ? "(SELECT IFNULL(SUM(A.\"U_Quantity\"), 0) FROM \"@DORBEFEN_POR5\" A INNER JOIN \"@DORBEFEN_POR2\" P ON P.\"DocEntry\" = A.\"DocEntry\" AND P.\"LineId\" = A.\"U_SnAndBnLine\" " +
                  "WHERE P.\"DocEntry\" <> @DocEntry AND P.\"U_ItemCode\" = T0.\"ItemCode\" AND P.\"U_BnDistNumber\" = T0.\"DistNumber\" AND IFNULL(P.\"U_Issued\", 'N') <> 'Y' AND A.\"U_BinAbsEntry\" = Q.\"BinAbs\")"
                : "(SELECT IFNULL(SUM(P.\"U_Quantity\"), 0) FROM \"@DORBEFEN_POR2\" P " +
                  "WHERE P.\"DocEntry\" <> @DocEntry AND P.\"U_ItemCode\" = T0.\"ItemCode\" AND P.\"U_BnDistNumber\" = T0.\"DistNumber\" AND IFNULL(P.\"U_Issued\", 'N') <> 'Y')";
            var query = new QueryManager
            {
                CommandText = "SELECT T0.\"DistNumber\" AS \"Batch\", T0.\"SysNumber\" AS \"SysNum\", " +
                              (bins ? "Q.\"OnHandQty\"" : "Q.\"Quantity\"") + " AS \"BatchQty\", " + onPor + " AS \"OnPor\", " +
                              (bins ? "0.0" : "Q.\"CommitQty\"") + " AS \"AllocQty\", 0.0 AS \"SelBtnQty\", T0.\"Status\", T0.\"ExpDate\", T0.\"InDate\" AS \"AdmDate\", " +
                              "D.\"U_WCoDate\" AS \"WCoDate\", D.\"U_WExDate\" AS \"WExDate\", " +
                              "(SELECT MAX(C.\"U_ManIssType\") FROM \"@DORBEFEN_CONFIG\" C) AS \"U_ManIssType\", (SELECT MAX(C.\"U_ManIssVis\") FROM \"@DORBEFEN_CONFIG\" C) AS \"U_ManIssVis\"" +
                              (bins ? ", Q.\"BinAbs\", B.\"BinCode\"" : string.Empty) + " {0} " +
                              "FROM \"OBTN\" T0 " +
                              (bins
                                  ? "INNER JOIN \"OBBQ\" Q ON Q.\"SnBMDAbs\" = T0.\"AbsEntry\" AND Q.\"WhsCode\" = @WhsCode AND Q.\"OnHandQty\" > 0 INNER JOIN \"OBIN\" B ON B.\"AbsEntry\" = Q.\"BinAbs\" "
                                  : "INNER JOIN \"OBTQ\" Q ON Q.\"MdAbsEntry\" = T0.\"AbsEntry\" AND Q.\"WhsCode\" = @WhsCode AND Q.\"Quantity\" > 0 ") +
                              "LEFT JOIN \"@DORBEFEN_OABT\" D ON D.\"U_ItemCode\" = T0.\"ItemCode\" AND D.\"U_SysNumber\" = T0.\"SysNumber\" " +
                              "WHERE T0.\"ItemCode\" = @ItemCode AND (IFNULL(D.\"U_Revision\", '') = '' OR @Revision = '' OR D.\"U_Revision\" = @Revision) " +
                              "ORDER BY CASE WHEN T0.\"ExpDate\" IS NULL THEN 1 ELSE 0 END, T0.\"ExpDate\", T0.\"InDate\", T0.\"SysNumber\"" + (bins ? ", Q.\"AbsEntry\"" : string.Empty)
            };
            query.AddParameter("ItemCode", itemCode ?? string.Empty);
            query.AddParameter("WhsCode", whsCode ?? string.Empty);
            query.AddParameter("DocEntry", docEntry);
            query.AddParameter("Revision", revision ?? string.Empty);
            return query.GetPreparedSQL().Replace("{", "{{").Replace("}", "}}").Replace("{{0}}", "{0}");
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.PickAndPack
{
    public partial class PickAndPackBaseQuerties
    {
        /// <summary>
        /// Restores the manufacturing orders' pick document references (menu DORBEFEN_RestPickRef, "MOR5 documents").
        /// 001's upgrade moved the order's documents table (@DORBEFEN_MOR5) into the document lines' base and related
        /// fields and dropped it; no file says what is rebuilt now, from what: it refuses.
        /// </summary>
        public void RestorePickDocumentReferences()
        {
            throw new NotSupportedException("What restoring the pick document references rebuilds is described in no file of the repository.");
        }
    }
}
