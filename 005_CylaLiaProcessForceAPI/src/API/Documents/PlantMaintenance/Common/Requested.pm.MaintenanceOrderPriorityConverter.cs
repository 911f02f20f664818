using System;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>
    /// A maintenance order priority as the priority fields hold it (the priority's code, text of up to 100
    /// characters: U_MOPriority, U_MainOrderPriority), from a value read from a data table or a record.
    /// </summary>
    public static class MaintenanceOrderPriorityConverter
    {
        public static string Convert(object value)
        {
            return System.Convert.ToString(value);
        }
    }
}
