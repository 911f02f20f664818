namespace CylaLia.ProcessForce.Database.Tables.Resources
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ARSC1: the archive is "A" before the name).
    partial class ResourcePropertiesTable
    {
        protected override string TableName => "DORBEFEN_RSC1";
    }
}
