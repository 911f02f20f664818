namespace CylaLia.ProcessForce.Database.Tables.InstallationHistory
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_UHIS
    // with this class's fields (all seven of them).
    partial class InstallationHistory
    {
        protected override string TableName => "DORBEFEN_UHIS";
    }
}
