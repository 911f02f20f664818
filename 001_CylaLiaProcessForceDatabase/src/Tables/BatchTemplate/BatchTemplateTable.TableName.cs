namespace CylaLia.ProcessForce.Database.Tables.BatchTemplate
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OBTM, code DORBEFEN_BatchTemplate).
    partial class BatchTemplateTable
    {
        protected override string TableName => "DORBEFEN_OBTM";

        protected override string ObjectCode => "DORBEFEN_BatchTemplate";
    }
}
