namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ABOM14: the archive is "A" before the name).
    partial class BillOfManufacturingRoutingOperationInputOutputTable
    {
        protected override string TableName => "DORBEFEN_BOM14";
    }
}
