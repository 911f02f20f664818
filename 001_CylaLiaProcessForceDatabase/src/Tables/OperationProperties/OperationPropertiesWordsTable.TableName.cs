namespace CylaLia.ProcessForce.Database.Tables.OperationProperties
{
    // The table's name, which the first commit does not give: the one child of PropertiesTable (DORBEFEN_OPRO),
    // numbered as the words of the item, test and resource properties (IPR1, TPR1, PRR1).
    partial class OperationPropertiesWordsTable
    {
        protected override string TableName => "DORBEFEN_PRO1";
    }
}
