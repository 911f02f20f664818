namespace CylaLia.ProcessForce.Database.Tables.CapacityCalendar
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ACAL: the archive is "A" and the name without its leading "O"); its code as the API reads it.
    partial class CapacityCalendarTable
    {
        protected override string TableName => "DORBEFEN_OCAL";

        protected override string ObjectCode => "DORBEFEN_CapCalendar";
    }
}
