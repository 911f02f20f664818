namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    // The table's name, which the first commit does not give: TestProtocolTable's child tables are
    // numbered one past the place it lists them in (DORBEFEN_TCL2 properties and TCL3 resources, as the
    // upgrade actions read them, TCL7 and TCL8, as the next two classes name them, TCL9 frequency rules).
    partial class TestProtocolAttachmentsTable
    {
        protected override string TableName => "DORBEFEN_TCL5";
    }
}
