// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the sales order's
// right-click handler (004 SalesOrderContextMenuEventHandler.2).
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The manufacturing orders (DocEntry) made for the sales order's line (their lines of DORBEFEN_MOR6: U_DocEntry,
            /// U_LineNo) that make the line's item in its revision, each once.
            /// </summary>
            public static CTRecordset GetRelatedMorToSalesOrder(string token, int docEntry, string itemCode, string revision, int lineNum)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT DISTINCT T0.\"DocEntry\" FROM \"@DORBEFEN_OMOR\" T0 INNER JOIN \"@DORBEFEN_MOR6\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
                    "WHERE T1.\"U_DocEntry\" = @p0 AND T1.\"U_LineNo\" = @p1 AND T0.\"U_ItemCode\" = @p2 AND COALESCE(T0.\"U_Revision\", '') = @p3 ORDER BY T0.\"DocEntry\"",
                    docEntry, lineNum, itemCode, revision ?? string.Empty);
                return rs;
            }
        }
    }
}
