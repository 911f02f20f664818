namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestPropertyGroup
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OTPG
    // with U_TestPrpGrpCode, this class's test property group code.
    partial class TestPropertyGroupTable
    {
        protected override string TableName => "DORBEFEN_OTPG";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_TestPrpGrp";
    }
}
