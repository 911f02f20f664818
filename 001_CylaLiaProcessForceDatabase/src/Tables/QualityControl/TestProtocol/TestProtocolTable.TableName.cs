namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OTCL
    // with this class's fields (26 of them).
    partial class TestProtocolTable
    {
        protected override string TableName => "DORBEFEN_OTCL";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_TestPrcl";
    }
}
