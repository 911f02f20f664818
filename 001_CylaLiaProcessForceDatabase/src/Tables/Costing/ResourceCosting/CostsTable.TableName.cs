namespace CylaLia.ProcessForce.Database.Tables.Costing.ResourceCosting
{
    // The table's name, which the first commit does not give: ResourceCostingTable (DORBEFEN_ORCT)'s child tables are numbered
    // in the order it lists them (DORBEFEN_RCT2 overhead costs is the second, as its own class names it).
    partial class CostsTable
    {
        protected override string TableName => "DORBEFEN_RCT1";
    }
}
