namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ABOM16: the archive is "A" before the name), as the add-on's queries read it.
    partial class BillOfManufacturingRoutingOperationResourcesTable
    {
        protected override string TableName => "DORBEFEN_BOM16";

        protected override string TableDescription => "BOM Operation Resources";
    }
}
