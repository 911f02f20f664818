namespace CylaLia.ProcessForce.Database.Tables.QualityControl.NcmrTransaction
{
    // The table's name, which the first commit does not give: NcmrTransactionTable's child tables are
    // numbered in the order it lists them (DORBEFEN_NTR3 attachments, as an upgrade action reads it).
    partial class NcmrTransactionDefectsTable
    {
        protected override string TableName => "DORBEFEN_NTR1";
    }
}
