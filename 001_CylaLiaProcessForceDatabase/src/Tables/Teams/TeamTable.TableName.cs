namespace CylaLia.ProcessForce.Database.Tables.Teams
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OTEM, code DORBEFEN_Team).
    partial class TeamTable
    {
        protected override string TableName => "DORBEFEN_OTEM";

        protected override string ObjectCode => "DORBEFEN_Team";
    }
}
