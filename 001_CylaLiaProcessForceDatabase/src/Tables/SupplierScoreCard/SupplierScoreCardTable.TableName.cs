namespace CylaLia.ProcessForce.Database.Tables.SupplierScoreCard
{
    // The table's name, which the first commit does not give: the add-on creates the supplier score card
    // as the object DORBEFEN_OSSC; its attachments are DORBEFEN_SSC1.
    partial class SupplierScoreCardTable
    {
        protected override string TableName => "DORBEFEN_OSSC";
    }
}
