namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.Aspects
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OIAS); its code as the API reads it.
    partial class AspectsTable
    {
        protected override string TableName => "DORBEFEN_OIAS";

        protected override string ObjectCode => "DORBEFEN_InsAspect";
    }
}
