namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance
{
    /// <summary>
    /// The permission levels of the add-on's areas that the plant maintenance tables name by area,
    /// which the first commit does not give: every other plant maintenance setting under
    /// DORBEFEN_PMSET takes level 2.
    /// </summary>
    internal static class JsonRoles
    {
        public const int PlantMaintenance = 2;
    }
}
