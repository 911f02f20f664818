namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProperty
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OTPR
    // with this class's fields (U_TestPrpCode, U_TestPrpName; its child DORBEFEN_TPR2 names the prefix).
    partial class TestPropertyTable
    {
        protected override string TableName => "DORBEFEN_OTPR";
    }
}
