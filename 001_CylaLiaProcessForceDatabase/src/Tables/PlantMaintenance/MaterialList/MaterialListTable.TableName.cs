namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaterialList
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OMLT); its code as the API reads it.
    partial class MaterialListTable
    {
        protected override string TableName => "DORBEFEN_OMLT";

        protected override string ObjectCode => "DORBEFEN_MatList";
    }
}
