namespace CylaLia.ProcessForce.Database.Tables.PickReceipt
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_APRE2: the archive is "A" and the name without its leading "O"), as the add-on's code uses it.
    partial class PickReceiptPickedItemsTable
    {
        protected override string TableName => "DORBEFEN_PRE2";
    }
}
