namespace CylaLia.ProcessForce.Database.Tables.ResourcesProperty
{
    // The table's name, which the first commit does not give: the one child of the resource
    // properties (DORBEFEN_OPRR), numbered as the words of the item and test properties (IPR1, TPR1).
    partial class ResourcesPropertyWordsTable
    {
        protected override string TableName => "DORBEFEN_PRR1";
    }
}
