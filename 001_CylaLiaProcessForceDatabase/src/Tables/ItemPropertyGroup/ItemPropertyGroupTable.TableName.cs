namespace CylaLia.ProcessForce.Database.Tables.ItemPropertyGroup
{
    // The table's name, which the first commit does not give: the item property tools read the groups'
    // codes and names (U_GrpName) from "@DORBEFEN_OIPG". The object's code is the type of the screen that
    // edits it (DORBEFEN_ItemPrpGrp), as for the other objects whose class gives none.
    partial class ItemPropertyGroupTable
    {
        protected override string TableName => "DORBEFEN_OIPG";
        protected override string ObjectCode => "DORBEFEN_ItemPrpGrp";
    }
}
