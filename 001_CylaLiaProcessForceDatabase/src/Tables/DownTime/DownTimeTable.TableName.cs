namespace CylaLia.ProcessForce.Database.Tables.DownTime
{
    // The table's name, which the first commit does not give: the API's down time object of the
    // same fields reads it (DORBEFEN_ODTM, code DORBEFEN_DownTime).
    partial class DownTimeTable
    {
        protected override string TableName => "DORBEFEN_ODTM";

        protected override string ObjectCode => "DORBEFEN_DownTime";
    }
}
