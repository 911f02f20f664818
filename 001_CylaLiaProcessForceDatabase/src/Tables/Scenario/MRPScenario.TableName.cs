namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OSCE
    // with this class's fields (two of them).
    partial class MRPScenario
    {
        protected override string TableName => "DORBEFEN_OSCE";
    }
}
