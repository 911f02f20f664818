namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_APMS10: the archive is "A" and the name without its leading "O").
    partial class ToolsTable
    {
        protected override string TableName => "DORBEFEN_PMS10";
    }
}
