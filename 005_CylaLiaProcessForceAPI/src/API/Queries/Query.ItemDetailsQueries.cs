using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        /// <summary>Queries on the item details of items: their revisions (table DORBEFEN_IDT1).</summary>
        public static partial class ItemDetailsQueries
        {
            /// <summary>
            /// The component lines of bills of materials that name an obsolete revision of their item:
            /// U_ItemCode, U_Revision (of the component), U_ParentItemCode (the bill's item), U_Code
            /// (the bill).
            /// </summary>
            public static CTRecordset GetBillOfMaterialsForObsoleteRevisions(string token = "")
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_ItemCode\", T1.\"U_Revision\", T0.\"U_ItemCode\" AS \"U_ParentItemCode\", T0.\"Code\" AS \"U_Code\" " +
                    "FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"@DORBEFEN_BOM1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "INNER JOIN \"@DORBEFEN_IDT1\" T2 ON T2.\"U_ParentItemCode\" = T1.\"U_ItemCode\" AND T2.\"U_Code\" = T1.\"U_Revision\" " +
                    "WHERE T2.\"U_Status\" = @p0 ORDER BY T0.\"Code\", T1.\"LineId\"",
                    "OBS");
                return rs;
            }

            /// <summary>
            /// The manufacturing orders made for an obsolete revision of their item: DocNum,
            /// U_ParentItemCode (the item), U_Code (the revision).
            /// </summary>
            public static CTRecordset GetManufacturingOrdersForObsoleteRevisions(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"DocNum\", T1.\"U_ParentItemCode\", T1.\"U_Code\" " +
                    "FROM \"@DORBEFEN_OMOR\" T0 INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"U_ParentItemCode\" = T0.\"U_ItemCode\" AND T1.\"U_Code\" = T0.\"U_Revision\" " +
                    "WHERE T1.\"U_Status\" = @p0 ORDER BY T0.\"DocNum\"",
                    "OBS");
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class ItemDetailsQueries
        {
            /// <summary>The item's default revision: its code (column 0) and description; no row when it has none.</summary>
            public static CTRecordset GetDefaultRevision(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_Code\", T1.\"U_Description\" FROM \"@DORBEFEN_OIDT\" T0 " +
                    "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Default\" = 'Y'", itemCode);
                return rs;
            }
        }
    }
}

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
