namespace CylaLia.ProcessForce.Database.Tables.TimeRecordingTempEntry
{
    // The table's name, which the first commit does not give: TimeEntryTempTable (DORBEFEN_OTRT)'s child
    // tables are numbered in the order it lists them (log, materials).
    partial class TimeEntryLogTable
    {
        protected override string TableName => "DORBEFEN_TRT1";
    }
}
