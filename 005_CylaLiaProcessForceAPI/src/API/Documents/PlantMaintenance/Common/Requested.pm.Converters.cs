namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>
    /// Maintenance order priorities: codes of the priority table (@DORBEFEN_OPRI), which the orders,
    /// templates, schedules and checkpoints hold as text (U_MOPriority, U_MainOrderPriority).
    /// </summary>
    public static class MaintenanceOrderPriorityConverter
    {
        public static string Convert(object value)
        {
            return System.Convert.ToString(value) ?? string.Empty;
        }
    }
}
