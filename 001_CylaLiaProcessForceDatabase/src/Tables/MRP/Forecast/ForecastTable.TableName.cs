namespace CylaLia.ProcessForce.Database.Tables.MRP.Forecast
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OMFC); its code as the API reads it.
    partial class ForecastTable
    {
        protected override string TableName => "DORBEFEN_OMFC";

        protected override string ObjectCode => "DORBEFEN_Forecast";
    }
}
