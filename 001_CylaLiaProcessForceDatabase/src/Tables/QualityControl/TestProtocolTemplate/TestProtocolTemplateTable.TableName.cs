namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocolTemplate
{
    // The table's name, which the first commit does not give: the add-on's queries read
    // DORBEFEN_OTPT with U_TemplateCode, and its children as DORBEFEN_TPT1 and TPT2.
    partial class TestProtocolTemplateTable
    {
        protected override string TableName => "DORBEFEN_OTPT";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_TestTempl";
    }
}
