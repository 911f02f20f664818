namespace CylaLia.ProcessForce.Database.Tables.Wordbook
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OWRD
    // with this class's fields (two of them).
    partial class WordbookTable
    {
        protected override string TableName => "DORBEFEN_OWRD";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_Wordbook";
    }
}
