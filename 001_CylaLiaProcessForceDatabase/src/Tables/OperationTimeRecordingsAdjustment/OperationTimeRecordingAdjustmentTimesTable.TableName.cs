namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordingsAdjustment
{
    // The table's name, which the first commit does not give: OperationTimeRecordingAdjustmentTable's
    // child tables are numbered in the order it lists them (the add-on's queries read the times as
    // DORBEFEN_ATR1 with U_TimeType, U_ReceiptedQty, and the reasons as ATR3 with U_ReasonType).
    partial class OperationTimeRecordingAdjustmentTimesTable
    {
        protected override string TableName => "DORBEFEN_ATR1";
    }
}
