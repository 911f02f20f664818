namespace CylaLia.ProcessForce.Database.Tables.Label
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OLAB
    // with U_LabelCode, this class's label code.
    partial class LabelTable
    {
        protected override string TableName => "DORBEFEN_OLAB";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_Label";
    }
}
