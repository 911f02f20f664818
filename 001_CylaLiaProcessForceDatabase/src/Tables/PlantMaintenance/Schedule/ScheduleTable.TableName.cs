namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OPMS, code DORBEFEN_PMSchedule).
    partial class ScheduleTable
    {
        protected override string TableName => "DORBEFEN_OPMS";

        protected override string ObjectCode => "DORBEFEN_PMSchedule";
    }
}
