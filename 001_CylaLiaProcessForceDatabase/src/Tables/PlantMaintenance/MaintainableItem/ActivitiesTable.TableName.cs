namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMIT3: the archive is "A" before the name).
    partial class ActivitiesTable
    {
        protected override string TableName => "DORBEFEN_MIT3";
    }
}
