namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMOR11: the archive is "A" before the name).
    partial class ManufacturingOrderRoutingsTable
    {
        private const string ROW_TABLE_MOR_ROUTING_NAME = "DORBEFEN_MOR11";
        private const string ROW_TABLE_MOR_ROUTING_DESCRIPTION = "MOR Routings";
        private const string ROW_TABLE_MOR_ROUTING_DEFAULT_CODE = "DORBEFEN_MOR11";
    }
}
