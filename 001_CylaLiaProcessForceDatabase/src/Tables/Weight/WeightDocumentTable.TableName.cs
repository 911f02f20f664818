namespace CylaLia.ProcessForce.Database.Tables.Weight
{
    // The table's name, which the first commit does not give: this class names its permission entry
    // after its table, and the upgrade action UpdateIncorrectNamesAuthorization renames the permission
    // DORBEFEN_OWDC to 'Weight Document'.
    partial class WeightDocumentTable
    {
        protected override string TableName => "DORBEFEN_OWDC";
    }
}
