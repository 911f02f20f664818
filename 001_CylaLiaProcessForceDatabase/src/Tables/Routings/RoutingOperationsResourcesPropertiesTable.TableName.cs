namespace CylaLia.ProcessForce.Database.Tables.Routings
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ARTG4: the archive is "A" before the name).
    partial class RoutingOperationsResourcesPropertiesTable
    {
        protected override string TableName => "DORBEFEN_RTG4";
    }
}
