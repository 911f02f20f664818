namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMOR1: the archive is "A" before the name).
    partial class ManufacturingOrderCoproductsTable
    {
        private const string ROW_TABLE_MOR_COPRODUCTS_NAME = "DORBEFEN_MOR1";
        private const string ROW_TABLE_MOR_COPRODUCTS_DESCRIPTION = "MOR Co-Products";
        private const string ROW_TABLE_MOR_COPRODUCTS_DEFAULT_CODE = "DORBEFEN_MOR1";
    }
}
