namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Complaint
{
    // The table's name, which the first commit does not give: ComplaintTable's child tables are numbered
    // in the order it lists them (DORBEFEN_CPL4 attachments is the fourth, as its own class names it).
    partial class ComplaintSerialNumbersTable
    {
        protected override string TableName => "DORBEFEN_CPL3";
    }
}
