namespace CylaLia.ProcessForce.Database.Tables.DownTime
{
    // The table's name, which the first commit does not give: DownTimeTable (DORBEFEN_ODTM)'s child tables are numbered
    // in the order it lists them (its one child: DORBEFEN_DTM1).
    partial class DownTimeReasonsTable
    {
        protected override string TableName => "DORBEFEN_DTM1";
    }
}
