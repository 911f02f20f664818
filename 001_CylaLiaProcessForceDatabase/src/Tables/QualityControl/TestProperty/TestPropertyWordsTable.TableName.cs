namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProperty
{
    // The table's name, which the first commit does not give: the child tables of
    // TestPropertyTable (DORBEFEN_TPR2 business partner relations second) are numbered in the order it lists them.
    partial class TestPropertyWordsTable
    {
        protected override string TableName => "DORBEFEN_TPR1";
    }
}
