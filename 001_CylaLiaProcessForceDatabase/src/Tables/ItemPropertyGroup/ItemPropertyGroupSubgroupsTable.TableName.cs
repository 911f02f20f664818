namespace CylaLia.ProcessForce.Database.Tables.ItemPropertyGroup
{
    // The table's name, which the first commit does not give: the first lines table of the header
    // DORBEFEN_OIPG, named as the other lines tables are (DORBEFEN_OLPL: DORBEFEN_LPL1, ...).
    partial class ItemPropertyGroupSubgroupsTable
    {
        protected override string TableName => "DORBEFEN_IPG1";
    }
}
