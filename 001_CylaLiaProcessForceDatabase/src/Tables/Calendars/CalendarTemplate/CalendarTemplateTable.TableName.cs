namespace CylaLia.ProcessForce.Database.Tables.Calendars.CalendarTemplate
{
    // The table's name, which the first commit does not give: its child tables are DORBEFEN_CTL2 and CTL3
    // under the UDO DORBEFEN_CalTemplate (ChangeRemarksFieldsIntoMemo), the screen's form type.
    partial class CalendarTemplateTable
    {
        protected override string TableName => "DORBEFEN_OCTL";

        protected override string ObjectCode => "DORBEFEN_CalTemplate";
    }
}
