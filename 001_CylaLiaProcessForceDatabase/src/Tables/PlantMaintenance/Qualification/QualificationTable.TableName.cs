namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Qualification
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OQLF, code DORBEFEN_Qualifctn).
    partial class QualificationTable
    {
        protected override string TableName => "DORBEFEN_OQLF";

        protected override string ObjectCode => "DORBEFEN_Qualifctn";
    }
}
