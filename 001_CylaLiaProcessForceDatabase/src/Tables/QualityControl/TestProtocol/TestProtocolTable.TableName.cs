namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OTCL
    // with this class's fields (26 of them).
    partial class TestProtocolTable
    {
        protected override string TableName => "DORBEFEN_OTCL";
    }
}
