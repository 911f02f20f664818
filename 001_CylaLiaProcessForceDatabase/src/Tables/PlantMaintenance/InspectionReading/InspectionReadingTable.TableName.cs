namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.InspectionReading
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OIRD); its code as the API reads it.
    partial class InspectionReadingTable
    {
        protected override string TableName => "DORBEFEN_OIRD";

        protected override string ObjectCode => "DORBEFEN_InspRead";
    }
}
