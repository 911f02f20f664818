namespace CylaLia.GarveLio.Database.Tables.TaskQuantityRegistration
{
    // The table's name, which the first commit does not give: the upgrade actions read the task
    // quantity registrations as DORBEFEN_OTQY (U_SourceEntry, U_SourceLine, U_BaseEntry, U_SourceType).
    partial class TaskQuantityRegistration
    {
        protected override string TableName => "DORBEFEN_OTQY";
    }
}
