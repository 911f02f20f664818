namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OMIT, code DORBEFEN_MainItem).
    partial class MaintainableItemTable
    {
        protected override string TableName => "DORBEFEN_OMIT";

        protected override string ObjectCode => "DORBEFEN_MainItem";
    }
}
