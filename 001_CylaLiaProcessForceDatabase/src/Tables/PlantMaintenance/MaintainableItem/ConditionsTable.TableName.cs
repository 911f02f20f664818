namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMIT7: the archive is "A" and the name without its leading "O"), as the add-on's code uses it.
    partial class ConditionsTable
    {
        protected override string TableName => "DORBEFEN_MIT7";
    }
}
