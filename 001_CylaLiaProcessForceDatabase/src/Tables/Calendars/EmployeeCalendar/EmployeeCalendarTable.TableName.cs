namespace CylaLia.ProcessForce.Database.Tables.Calendars.EmployeeCalendar
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OECL); its code as the API reads it.
    partial class EmployeeCalendarTable
    {
        protected override string TableName => "DORBEFEN_OECL";

        protected override string ObjectCode => "DORBEFEN_EmpCalendar";
    }
}
