namespace CylaLia.ProcessForce.Database.Tables.PickReceipt
{
    // The table's name, which the first commit does not give: the API's bin allocations of the
    // pick receipt (DORBEFEN_OPRE) read it (DORBEFEN_PRE4, the same three fields).
    partial class PickReceiptBinAllocationsTable
    {
        protected override string TableName => "DORBEFEN_PRE4";
    }
}
