namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.Conditions
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OICN, code DORBEFEN_InsCond).
    partial class ConditionsTable
    {
        protected override string TableName => "DORBEFEN_OICN";

        protected override string ObjectCode => "DORBEFEN_InsCond";
    }
}
