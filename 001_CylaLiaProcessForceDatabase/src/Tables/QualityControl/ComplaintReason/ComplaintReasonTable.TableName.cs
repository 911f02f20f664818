namespace CylaLia.ProcessForce.Database.Tables.QualityControl.ComplaintReason
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OCRS, code DORBEFEN_ComplaintRsn).
    partial class ComplaintReasonTable
    {
        protected override string TableName => "DORBEFEN_OCRS";

        protected override string ObjectCode => "DORBEFEN_ComplaintRsn";
    }
}
