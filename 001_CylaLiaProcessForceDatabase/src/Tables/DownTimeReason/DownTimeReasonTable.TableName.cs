namespace CylaLia.ProcessForce.Database.Tables.DownTimeReason
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ADTRS: the archive is "A" and the name without its leading "O"), as the add-on's code uses it.
    partial class DownTimeReasonTable
    {
        protected override string TableName => "DORBEFEN_ODTRS";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_DTReasonCodes";
    }
}
