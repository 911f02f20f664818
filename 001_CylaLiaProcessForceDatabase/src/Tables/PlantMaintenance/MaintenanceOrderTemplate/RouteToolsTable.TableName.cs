namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMOT10: the archive is "A" and the name without its leading "O").
    partial class RouteToolsTable
    {
        protected override string TableName => "DORBEFEN_MOT10";
    }
}
