namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordingsAdjustment
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OATR
    // with this class's fields (U_BaseType, U_BaseEntry, U_Closed), and its children as DORBEFEN_ATR1 and ATR3.
    partial class OperationTimeRecordingAdjustmentTable
    {
        protected override string TableName => "DORBEFEN_OATR";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_OperTRecAdj";
    }
}
