namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MeterReading
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OMRD, code DORBEFEN_MeterRead).
    partial class MeterReadingTable
    {
        protected override string TableName => "DORBEFEN_OMRD";

        protected override string ObjectCode => "DORBEFEN_MeterRead";

        // The log table, which the first commit does not name either: the upgrade action
        // UpdatePM_MetReading_ReadingsOrder orders the readings by this object's log, "@DORBEFEN_AMRD".
        protected override string ArchiveTableName => "DORBEFEN_AMRD";
    }
}
