namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Priority
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OPRI, code DORBEFEN_Priority).
    partial class PriorityTable
    {
        protected override string TableName => "DORBEFEN_OPRI";

        protected override string ObjectCode => "DORBEFEN_Priority";
    }
}
