namespace CylaLia.ProcessForce.Database.Tables.Calendars.ResourceCalendar
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_ORCL); its code as the API reads it.
    partial class ResourceCalendarTable
    {
        protected override string TableName => "DORBEFEN_ORCL";

        protected override string ObjectCode => "DORBEFEN_RscCalendar";
    }
}
