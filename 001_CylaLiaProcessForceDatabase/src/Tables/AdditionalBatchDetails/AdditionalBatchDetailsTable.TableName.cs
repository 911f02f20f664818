namespace CylaLia.ProcessForce.Database.Tables.AdditionalBatchDetails
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OABT, code DORBEFEN_AdtBtch).
    partial class AdditionalBatchDetailsTable
    {
        protected override string TableName => "DORBEFEN_OABT";

        protected override string ObjectCode => "DORBEFEN_AdtBtch";
    }
}
