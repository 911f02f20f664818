namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OMTR, code DORBEFEN_MainOrd).
    partial class MaintenanceOrderTable
    {
        protected override string TableName => "DORBEFEN_OMTR";

        protected override string ObjectCode => "DORBEFEN_MainOrd";
    }
}
