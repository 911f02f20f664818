namespace CylaLia.ProcessForce.Database.Tables.Calendars.ResourceCalendar
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_ORSH
    // with this class's fields (all ten of them).
    partial class ResourceCalendarStandardHoursTable
    {
        protected override string TableName => "DORBEFEN_ORSH";
    }
}
