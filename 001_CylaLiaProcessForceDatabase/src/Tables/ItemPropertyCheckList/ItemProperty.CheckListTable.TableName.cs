namespace CylaLia.ProcessForce.Database.Tables.ItemPropertyCheckList
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AICH: the archive is "A" and the name without its leading "O"), as the add-on's code uses it.
    partial class ItemPropertyCheckListTable
    {
        protected override string TableName => "DORBEFEN_OICH";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_IPRCheckList";
    }
}
