namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMOR12: the archive is "A" and the name without its leading "O"), as the add-on's code uses it.
    partial class ManufacturingOrderRoutingOperationsTable
    {
        protected override string TableName => "DORBEFEN_MOR12";
    }
}
