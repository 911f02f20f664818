namespace CylaLia.GarveLio.Database.Tables.TempTablesManager
{
    // The table's name, which the first commit does not give: the upgrade action that reorganises
    // the temporary tables' manager empties DORBEFEN_OTTM.
    partial class TempTablesManagerTable
    {
        protected override string TableName => "DORBEFEN_OTTM";
    }
}
