namespace CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingMaterialReport
{
    partial class SubcontractingMaterialReportForm
    {
        /// <summary>The manufacturing order whose material transfers the report lists; set by the order's menu before the form opens.</summary>
        public static int DocEntry;

        /// <summary>
        /// The inventory transfer lines made for the manufacturing order @DocEntry (a transfer line
        /// names its order in U_DocEntry): the transfer's key, number and date, the item, the
        /// warehouses it went from and to, and the quantity; by transfer number and line.
        /// </summary>
        private const string HQuery =
            "SELECT T0.\"DocEntry\", T0.\"DocNum\", T0.\"DocDate\", T1.\"ItemCode\", T1.\"Dscription\", T1.\"FromWhsCod\", T1.\"WhsCode\", T1.\"Quantity\" " +
            "FROM \"OWTR\" T0 INNER JOIN \"WTR1\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
            "WHERE T1.\"U_DocEntry\" = @DocEntry ORDER BY T0.\"DocNum\", T1.\"LineNum\"";

        /// <summary>The same query on MSSQL (quoted names are read there as well).</summary>
        private const string Query = HQuery;
    }
}
