namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.TemplateCheckpoint
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OTCH).
    partial class TemplateCheckpointTable
    {
        protected override string TableName => "DORBEFEN_OTCH";
    }
}
