namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Task
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OTSK); its code as the API reads it.
    partial class TaskTable
    {
        protected override string TableName => "DORBEFEN_OTSK";

        protected override string ObjectCode => "DORBEFEN_Task";
    }
}
