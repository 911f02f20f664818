namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.TemplateCheckpoint
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OTCH).
    partial class TemplateCheckpointTable
    {
        protected override string TableName => "DORBEFEN_OTCH";
        // The object's code: the type of the screen that edits it, under which the add-on opens it
        // (FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", ...)) and the API saves it.
        protected override string ObjectCode => "DORBEFEN_TempCheck";
    }
}
