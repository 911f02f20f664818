namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    // The table's name, which the first commit does not give: the manufacturing order's operation
    // resources, which the add-on's queries read as DORBEFEN_MOR16 (U_RtgOprCode, U_RscCode, U_RscType, U_PlannedQty).
    partial class ManufacturingOrderRoutingOperationResourcesTable
    {
        protected override string TableName => "DORBEFEN_MOR16";
    }
}
