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

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>
    /// Meter reading statuses as a checklist line holds them (U_MRStatus: ST, CA, PR, CL, CN, the
    /// meter reading's own U_Status codes); an unknown or empty value gives an empty status.
    /// </summary>
    public static class MeterReadingStatusConverter
    {
        public static string Convert(string value)
        {
            object status;
            try
            {
                status = CylaLia.ProcessForce.API.Core.FieldValueConverter.ToFieldType(value ?? string.Empty, typeof(MeterReading.MeterReadingStatus));
            }
            catch (System.FormatException)
            {
                return string.Empty;
            }
            return status == null ? string.Empty : (string)CylaLia.ProcessForce.API.Core.FieldValueConverter.ToDatabase(status);
        }
    }

    /// <summary>
    /// Inspection statuses as a checklist line holds them (U_InspStatus: ST started, CL closed);
    /// any other value gives an empty status.
    /// </summary>
    public static class InspectionReadingStatusConverter
    {
        public static string Convert(string value)
        {
            return value == "ST" || value == "CL" ? value : string.Empty;
        }
    }
}
