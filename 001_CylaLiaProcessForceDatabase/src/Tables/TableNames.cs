namespace CylaLia.ProcessForce.Database
{
    // The table names and user object codes that the bill of materials' routings and scraps read by
    // class, which the first commit does not give: read from the archive tables these classes name
    // (DORBEFEN_ABOM11, DORBEFEN_ABOM4: the archive is "A" before the name). A lines table's code is
    // its name.
    public static class TableNames
    {
        public const string ROW_TABLE_BOM_ROUTING_NAME = "DORBEFEN_BOM11";
        public const string ROW_TABLE_BOM_ROUTING_DESCRIPTION = "BOM Routings";
        public const string ROW_TABLE_BOM_SCRUPS_NAME = "DORBEFEN_BOM4";
        public const string ROW_TABLE_BOM_SCRUPS_DESCRIPTION = "BOM Scraps";
    }

    public static class UDOCodes
    {
        public const string ROW_TABLE_BOM_ROUTING_DEFAULT_CODE = TableNames.ROW_TABLE_BOM_ROUTING_NAME;
        public const string ROW_TABLE_BOM_SCRUPS_DEFAULT_CODE = TableNames.ROW_TABLE_BOM_SCRUPS_NAME;
    }
}
