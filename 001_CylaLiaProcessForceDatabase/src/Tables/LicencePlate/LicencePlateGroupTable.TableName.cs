namespace CylaLia.ProcessForce.Database.Tables.LicencePlate
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ALPG: the archive is "A" and the name without its leading "O"), as the
    // API's object and the screen's form read it. The object takes the table's name, as the reason
    // codes and groups do.
    partial class LicencePlateGroupTable
    {
        protected override string TableName => "DORBEFEN_OLPG";
    }
}
