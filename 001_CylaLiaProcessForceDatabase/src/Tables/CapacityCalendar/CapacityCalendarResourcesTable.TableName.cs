namespace CylaLia.ProcessForce.Database.Tables.CapacityCalendar
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ACAL1: the archive is "A" before the name).
    partial class CapacityCalendarResourcesTable
    {
        protected override string TableName => "DORBEFEN_CAL1";
    }
}
