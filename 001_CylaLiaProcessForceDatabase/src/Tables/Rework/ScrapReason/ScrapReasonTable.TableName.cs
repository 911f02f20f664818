namespace CylaLia.ProcessForce.Database.Tables.Rework.ScrapReason
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ASCRS: the archive is "A" and the name without its leading "O").
    partial class ScrapReasonTable
    {
        protected override string TableName => "DORBEFEN_OSCRS";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_SCReasonCodes";
    }
}
