namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMTR3: the archive is "A" before the name).
    partial class MaterialsTable
    {
        protected override string TableName => "DORBEFEN_MTR3";
    }
}
