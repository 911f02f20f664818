namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OMOT
    // with this class's fields (and the API reads it with code DORBEFEN_MainOrdTmp).
    partial class MaintenanceOrderTemplateTable
    {
        protected override string TableName => "DORBEFEN_OMOT";

        protected override string ObjectCode => "DORBEFEN_MainOrdTmp";
    }
}
