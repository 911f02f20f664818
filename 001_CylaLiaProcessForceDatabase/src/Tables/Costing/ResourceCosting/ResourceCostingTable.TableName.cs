namespace CylaLia.ProcessForce.Database.Tables.Costing.ResourceCosting
{
    // The table's name, which the first commit does not give: the API's resource costing reads it
    // (DORBEFEN_ORCT, code DORBEFEN_RscCost), as its child DORBEFEN_RCT2 (overhead costs) says.
    partial class ResourceCostingTable
    {
        protected override string TableName => "DORBEFEN_ORCT";

        protected override string ObjectCode => "DORBEFEN_RscCost";
    }
}
