namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProperty
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OTPR
    // with this class's fields (U_TestPrpCode, U_TestPrpName; its child DORBEFEN_TPR2 names the prefix).
    partial class TestPropertyTable
    {
        protected override string TableName => "DORBEFEN_OTPR";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_TestPrp";
    }
}
