namespace CylaLia.ProcessForce.Database.Tables.VirtualLicencePlate
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AVLPL1: the archive is "A" before the name).
    partial class VirtualLicencePlateItemsTable
    {
        protected override string TableName => "DORBEFEN_VLPL1";
    }
}
