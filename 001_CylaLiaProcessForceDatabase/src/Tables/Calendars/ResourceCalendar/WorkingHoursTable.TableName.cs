namespace CylaLia.ProcessForce.Database.Tables.Calendars.ResourceCalendar
{
    // The table's name, which the first commit does not give: ResourceCalendarTable (DORBEFEN_ORCL)'s child tables are numbered
    // in the order it lists them (working hours, exceptions, holidays; the API reads them as DORBEFEN_RCL1..3 with U_Day and U_Date).
    partial class WorkingHoursTable
    {
        protected override string TableName => "DORBEFEN_RCL1";
    }
}
