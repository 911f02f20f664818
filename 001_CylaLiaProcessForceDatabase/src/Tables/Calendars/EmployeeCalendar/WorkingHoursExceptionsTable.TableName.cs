namespace CylaLia.ProcessForce.Database.Tables.Calendars.EmployeeCalendar
{
    // The table's name, which the first commit does not give: EmployeeCalendarTable (DORBEFEN_OECL)'s child tables are numbered
    // in the order it lists them (working hours, exceptions, holidays; the API reads them as DORBEFEN_ECL1..3 with U_Day and U_Date).
    partial class WorkingHoursExceptionsTable
    {
        protected override string TableName => "DORBEFEN_ECL2";
    }
}
