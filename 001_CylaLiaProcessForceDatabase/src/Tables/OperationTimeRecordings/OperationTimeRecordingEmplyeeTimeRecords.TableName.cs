namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordings
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OTR2).
    partial class OperationTimeRecordingEmplyeeTimeRecords
    {
        protected override string TableName => "DORBEFEN_OTR2";
    }
}
