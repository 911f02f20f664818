using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class ItemDetailsQueries
        {
            private const string AddMissingInventoryLinesQuery =
                "INSERT INTO \"@DORBEFEN_IDT13\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_ParentItemCode\", \"U_RevisionCode\", \"U_WhsCode\", \"U_MinStock\", \"U_MaxStock\", \"U_ReqStock\") " +
                "SELECT N.\"Code\", N.\"LineId\", N.\"LineId\", N.\"U_ItemCode\", N.\"U_RevisionCode\", N.\"WhsCode\", 0, 0, 0 FROM (" +
                "SELECT T0.\"Code\", T0.\"U_ItemCode\", T1.\"U_Code\" AS \"U_RevisionCode\", W.\"WhsCode\", " +
                "COALESCE((SELECT MAX(L.\"LineId\") FROM \"@DORBEFEN_IDT13\" L WHERE L.\"Code\" = T0.\"Code\"), 0) " +
                "+ ROW_NUMBER() OVER (PARTITION BY T0.\"Code\" ORDER BY T1.\"U_Code\", W.\"WhsCode\") AS \"LineId\" " +
                "FROM \"@DORBEFEN_OIDT\" T0 " +
                "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                "INNER JOIN \"OITW\" W ON W.\"ItemCode\" = T0.\"U_ItemCode\" " +
                "WHERE {0}NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_IDT13\" L WHERE L.\"Code\" = T0.\"Code\" " +
                "AND L.\"U_RevisionCode\" = T1.\"U_Code\" AND L.\"U_WhsCode\" = W.\"WhsCode\")) N";

            private const string RemoveStaleInventoryLinesQuery =
                "DELETE FROM \"@DORBEFEN_IDT13\" WHERE \"Code\" IN (SELECT T0.\"Code\" FROM \"@DORBEFEN_OIDT\" T0 WHERE {0}1 = 1) " +
                "AND NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_OIDT\" T0 INNER JOIN \"OITW\" W ON W.\"ItemCode\" = T0.\"U_ItemCode\" " +
                "WHERE T0.\"Code\" = \"@DORBEFEN_IDT13\".\"Code\" AND W.\"WhsCode\" = \"@DORBEFEN_IDT13\".\"U_WhsCode\")";

            /// <summary>
            /// Brings the item details' inventory lines (DORBEFEN_IDT13: one per revision and warehouse) in
            /// step with the item's warehouses (OITW), for one item or, with no item code, for every item:
            /// a revision gets a line, with no stock limits, for each warehouse of the item that it lacks,
            /// and lines of warehouses the item no longer has go.
            /// </summary>
            public static void UpdateInventoryLines(string token, string itemCode)
            {
                bool oneItem = !string.IsNullOrEmpty(itemCode);
                string filter = oneItem ? "T0.\"U_ItemCode\" = @p0 AND " : string.Empty;
                object[] parameters = oneItem ? new object[] { itemCode } : new object[0];
                using (CTRecordset rs = QueryManager.CreateRecordset(token))
                {
                    rs.DoQuery(string.Format(RemoveStaleInventoryLinesQuery, filter), parameters);
                }
                using (CTRecordset rs = QueryManager.CreateRecordset(token))
                {
                    rs.DoQuery(string.Format(AddMissingInventoryLinesQuery, filter), parameters);
                }
            }
        }
    }
}
