namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Qualification
{
    // The table's name, which the first commit does not give: the qualification screen's manager reads
    // Code, Name, U_Rating and U_Remarks (this class's fields) from "@DORBEFEN_OQCQ". The object's code
    // is the type of that screen (DORBEFEN_QCQual), as for the other objects whose class gives none.
    partial class QualificationTable
    {
        protected override string TableName => "DORBEFEN_OQCQ";
        protected override string ObjectCode => "DORBEFEN_QCQual";
    }
}
