namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.ClosingCode
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OCCD); its code as the API reads it.
    partial class ClosingCodeTable
    {
        protected override string TableName => "DORBEFEN_OCCD";

        protected override string ObjectCode => "DORBEFEN_CloseCode";
    }
}
