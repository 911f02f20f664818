namespace CylaLia.ProcessForce.Database.Tables.Costing.ItemCosting
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OITC
    // with this class's fields (five of its six; its child DORBEFEN_ITC6 names the prefix).
    partial class ItemCostingTable
    {
        protected override string TableName => "DORBEFEN_OITC";
    }
}
