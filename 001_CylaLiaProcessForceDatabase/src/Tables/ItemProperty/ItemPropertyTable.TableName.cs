namespace CylaLia.ProcessForce.Database.Tables.ItemProperty
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OIPR
    // with this class's fields (U_PrpCode, U_PrpName; its child DORBEFEN_IPR2 names the prefix).
    partial class ItemPropertyTable
    {
        protected override string TableName => "DORBEFEN_OIPR";
    }
}
