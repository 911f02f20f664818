namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlReport
{
    internal partial class QualityControlTestReport
    {
        // The endings of a range's two items ("itemCode_f" / "itemCode_t", see ItemUidToDbFieldMapping).
        private static readonly string _fromSuffix = "_f";
        private static readonly string _toSuffix = "_t";

        // The warehouses the report may cover, in the grid's columns (RowsHeader, Select, WhsCode, WhsName); the screen ticks them all.
        private readonly string whsQuery = @"SELECT 0 AS ""RowsHeader"", 'N' AS ""Select"", ""WhsCode"", ""WhsName"" FROM ""OWHS"" ORDER BY ""WhsCode""";
    }
}
