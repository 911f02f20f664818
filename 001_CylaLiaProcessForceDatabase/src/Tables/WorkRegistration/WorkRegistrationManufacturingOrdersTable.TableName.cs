namespace CylaLia.ProcessForce.Database.Tables.WorkRegistration
{
    // The table's name, which the first commit does not give: WorkRegistrationTable (DORBEFEN_OWRG)'s
    // child tables are numbered in the order it lists them (manufacturing orders, employees).
    partial class WorkRegistrationManufacturingOrdersTable
    {
        protected override string TableName => "DORBEFEN_WRG1";
    }
}
