namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ABOM15: the archive is "A" before the name).
    partial class BillOfManufacturingRoutingOperationInputOutputParametersTable
    {
        protected override string TableName => "DORBEFEN_BOM15";
    }
}
