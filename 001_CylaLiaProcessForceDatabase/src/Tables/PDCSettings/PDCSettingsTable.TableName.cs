namespace CylaLia.ProcessForce.Database.Tables.PDCSettings
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_APDC: the archive is "A" and the name without its leading "O").
    partial class PDCSettingsTable
    {
        protected override string TableName => "DORBEFEN_OPDC";
    }
}
