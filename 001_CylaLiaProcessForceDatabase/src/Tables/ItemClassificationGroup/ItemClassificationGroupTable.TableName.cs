namespace CylaLia.ProcessForce.Database.Tables.ItemClassificationGroup
{
    // The table's name, which the first commit does not give: the API's item classification group
    // and the screen's form XML name its table and its UDO DORBEFEN_ItemClasGrp.
    partial class ItemClassificationGroupTable
    {
        protected override string TableName => "DORBEFEN_ItemClasGrp";
    }
}
