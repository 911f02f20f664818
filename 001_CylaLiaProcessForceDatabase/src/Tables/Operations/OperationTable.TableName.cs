namespace CylaLia.ProcessForce.Database.Tables.Operations
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AOPR: the archive is "A" and the name without its leading "O"); its code as the API reads it.
    partial class OperationTable
    {
        protected override string TableName => "DORBEFEN_OOPR";

        protected override string ObjectCode => "DORBEFEN_Operation";
    }
}
