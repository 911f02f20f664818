namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocolGroup
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its
    // GrpRemarks field in DORBEFEN_OTCG under the UDO DORBEFEN_TestPrclGrp; the add-on reads it by
    // U_GrpCode.
    partial class TestProtocolGroupTable
    {
        protected override string TableName => "DORBEFEN_OTCG";

        protected override string ObjectCode => "DORBEFEN_TestPrclGrp";
    }
}
