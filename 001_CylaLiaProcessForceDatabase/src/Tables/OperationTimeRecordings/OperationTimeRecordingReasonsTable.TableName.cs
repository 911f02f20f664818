namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordings
{
    // The table's name, which the first commit does not give: OperationTimeRecordingTable's child tables are numbered
    // in the order it lists them (DORBEFEN_OTR2 employee time records, as the API reads it; the API reads the times as OTR1 and the reasons as OTR3).
    partial class OperationTimeRecordingReasonsTable
    {
        protected override string TableName => "DORBEFEN_OTR3";
    }
}
