namespace CylaLia.ProcessForce.Database.Tables.QualityControl.NcmrTransaction
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_ONTR
    // with this class's fields (six of them; its child DORBEFEN_NTR3 is read as the attachments).
    partial class NcmrTransactionTable
    {
        protected override string TableName => "DORBEFEN_ONTR";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_NcmrTrans";
    }
}
