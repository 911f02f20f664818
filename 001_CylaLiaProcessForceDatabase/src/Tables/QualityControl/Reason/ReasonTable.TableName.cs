namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Reason
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_ORSN, code DORBEFEN_Reason).
    partial class ReasonTable
    {
        protected override string TableName => "DORBEFEN_ORSN";

        protected override string ObjectCode => "DORBEFEN_Reason";
    }
}
