namespace CylaLia.ProcessForce.Database.Tables.Calendars.CalendarTemplate
{
    // The table's name, which the first commit does not give: CalendarTemplateTable (DORBEFEN_OCTL)'s
    // child tables are numbered in the order it lists them (working hours, exceptions, holidays;
    // ChangeRemarksFieldsIntoMemo names the Remarks of CTL2 and CTL3).
    partial class WorkingHoursExceptionsTable
    {
        protected override string TableName => "DORBEFEN_CTL2";
    }
}
