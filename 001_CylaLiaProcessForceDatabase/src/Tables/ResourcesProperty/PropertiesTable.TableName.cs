namespace CylaLia.ProcessForce.Database.Tables.ResourcesProperty
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_APRR: the archive is "A" and the name without its leading "O").
    partial class PropertiesTable
    {
        protected override string TableName => "DORBEFEN_OPRR";
    }
}
