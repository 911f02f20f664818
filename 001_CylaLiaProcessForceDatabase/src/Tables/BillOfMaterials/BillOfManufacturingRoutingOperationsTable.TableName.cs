namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ABOM12: the archive is "A" before the name), as the add-on's queries read it.
    partial class BillOfManufacturingRoutingOperationsTable
    {
        protected override string TableName => "DORBEFEN_BOM12";

        protected override string TableDescription => "BOM Routing Operations";
    }
}
