namespace CylaLia.ProcessForce.Database.Tables.ItemProperty
{
    // The table's name, which the first commit does not give: the child tables of
    // ItemPropertyTable (DORBEFEN_IPR2 business partner relations second) are numbered in the order it lists them.
    partial class ItemPropertyWordsTable
    {
        protected override string TableName => "DORBEFEN_IPR1";
    }
}
