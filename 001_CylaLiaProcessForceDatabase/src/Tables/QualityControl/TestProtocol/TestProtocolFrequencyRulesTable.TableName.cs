namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    // The table's name, which the first commit does not give: the eighth child TestProtocolTable lists,
    // DORBEFEN_TCL9 (the children are numbered one past their place), as the upgrade action
    // SetDefaultCloseTestsValueInQCProtocolFrequency updates its U_CloseQcTests and the test protocol
    // screen names its frequency rules matrix.
    partial class TestProtocolFrequencyRulesTable
    {
        protected override string TableName => "DORBEFEN_TCL9";
    }
}
