namespace CylaLia.ProcessForce.Database.Tables.QualityControl.ComplaintGroup
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OCGR, code DORBEFEN_ComplaintGrp).
    partial class ComplaintGroupTable
    {
        protected override string TableName => "DORBEFEN_OCGR";

        protected override string ObjectCode => "DORBEFEN_ComplaintGrp";
    }
}
