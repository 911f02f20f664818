namespace CylaLia.ProcessForce.Database.Tables.ItemGroupGroup
{
    // The table's name, which the first commit does not give: the API's item group group and the
    // screen's form XML name its table and its UDO DORBEFEN_ItemGrpGrp.
    partial class ItemGroupGroupTable
    {
        protected override string TableName => "DORBEFEN_ItemGrpGrp";
    }
}
