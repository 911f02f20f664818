namespace CylaLia.ProcessForce.Database.Tables.CapacityCalendar
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ACAL2: the archive is "A" and the name without its leading "O").
    partial class CapacityCalendarPeriodsTable
    {
        protected override string TableName => "DORBEFEN_CAL2";
    }
}
