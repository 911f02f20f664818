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
