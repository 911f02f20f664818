namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.Methods
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OIMT, code DORBEFEN_InsMethod).
    partial class MethodsTable
    {
        protected override string TableName => "DORBEFEN_OIMT";

        protected override string ObjectCode => "DORBEFEN_InsMethod";
    }
}
