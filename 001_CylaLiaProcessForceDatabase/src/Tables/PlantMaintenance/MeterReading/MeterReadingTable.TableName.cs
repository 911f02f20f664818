namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MeterReading
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OMRD, code DORBEFEN_MeterRead).
    partial class MeterReadingTable
    {
        protected override string TableName => "DORBEFEN_OMRD";

        protected override string ObjectCode => "DORBEFEN_MeterRead";
    }
}
