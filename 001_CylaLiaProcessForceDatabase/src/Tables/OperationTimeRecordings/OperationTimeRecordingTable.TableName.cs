namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordings
{
    // The table's name, which the first commit does not give: the API's operation time recording
    // reads it (DORBEFEN_OOTR, code DORBEFEN_OperTimeRec), as its children DORBEFEN_OTR1..3 say.
    partial class OperationTimeRecordingTable
    {
        protected override string TableName => "DORBEFEN_OOTR";

        protected override string ObjectCode => "DORBEFEN_OperTimeRec";
    }
}
