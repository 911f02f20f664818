namespace CylaLia.ProcessForce.Database.Tables.Teams
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ATEM1: the archive is "A" and the name without its leading "O").
    partial class TeamMembersTable
    {
        protected override string TableName => "DORBEFEN_TEM1";
    }
}
