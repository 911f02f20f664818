namespace CylaLia.ProcessForce.Database.Tables.MRP.Forecast
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_MFC1).
    partial class RowsTable
    {
        protected override string TableName => "DORBEFEN_MFC1";
    }
}
