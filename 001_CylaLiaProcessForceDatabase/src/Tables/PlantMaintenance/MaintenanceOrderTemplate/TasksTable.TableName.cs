namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMOT1: the archive is "A" before the name).
    partial class TasksTable
    {
        protected override string TableName => "DORBEFEN_MOT1";
    }
}
