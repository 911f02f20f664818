namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMOR2: the archive is "A" before the name).
    partial class ManufacturingOrderPhantomsTable
    {
        private const string ROW_TABLE_MOR_PHANTOMS_NAME = "DORBEFEN_MOR2";
        private const string ROW_TABLE_MOR_PHANTOMS_DESCRIPTION = "MOR Phantoms";
        private const string ROW_TABLE_MOR_PHANTOMS_DEFAULT_CODE = "DORBEFEN_MOR2";
    }
}
