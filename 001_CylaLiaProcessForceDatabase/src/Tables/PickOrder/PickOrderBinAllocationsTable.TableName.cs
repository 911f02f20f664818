namespace CylaLia.ProcessForce.Database.Tables.PickOrder
{
    // The table's name, which the first commit does not give: the API's bin allocations of the
    // pick order (DORBEFEN_OPOR) read it (DORBEFEN_POR5, the same three fields).
    partial class PickOrderBinAllocationsTable
    {
        protected override string TableName => "DORBEFEN_POR5";
    }
}
