namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AIDT: the archive is "A" and the name without its leading "O"); its code as the API reads it.
    partial class ItemDetailsTable
    {
        protected override string TableName => "DORBEFEN_OIDT";

        protected override string ObjectCode => "DORBEFEN_ItemDetails";
    }
}
