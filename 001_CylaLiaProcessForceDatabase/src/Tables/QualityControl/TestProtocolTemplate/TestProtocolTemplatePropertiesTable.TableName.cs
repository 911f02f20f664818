namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocolTemplate
{
    // The table's name, which the first commit does not give: TestProtocolTemplateTable's first child,
    // whose sequences an upgrade action sets in DORBEFEN_TPT1 (the second, TPT2, names itself).
    partial class TestProtocolTemplatePropertiesTable
    {
        protected override string TableName => "DORBEFEN_TPT1";
    }
}
