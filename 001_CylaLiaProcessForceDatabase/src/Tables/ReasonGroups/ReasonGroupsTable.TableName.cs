namespace CylaLia.ProcessForce.Database.Tables.ReasonGroups
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ARSGRP: the archive is "A" and the name without its leading "O").
    partial class ReasonGroupsTable
    {
        protected override string TableName => "DORBEFEN_ORSGRP";
    }
}
