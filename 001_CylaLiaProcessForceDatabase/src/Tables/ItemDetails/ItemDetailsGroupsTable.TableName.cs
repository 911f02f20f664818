namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The field lengths, which the first commit does not give: each as its name says.
    partial class ItemDetailsGroupsTable
    {
        private const int FIELD_LENGTH_01 = 1;
        private const int FIELD_LENGTH_10 = 10;
        private const int FIELD_LENGTH_20 = 20;
    }
}
