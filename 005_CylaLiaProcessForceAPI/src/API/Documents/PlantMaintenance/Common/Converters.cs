using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>Checkpoint types between their table values (CI, QS, ...) and the enumerator.</summary>
    public static class CheckpointTypeConverter
    {
        public static CheckpointType Convert(string value)
        {
            object field = FieldValueConverter.ToFieldType(value, typeof(CheckpointType));
            return field == null ? default(CheckpointType) : (CheckpointType)field;
        }

        public static CheckpointType Convert(object value)
        {
            return Convert(System.Convert.ToString(value));
        }

        public static string Convert(CheckpointType value)
        {
            return (string)FieldValueConverter.ToDatabase(value);
        }
    }

    /// <summary>Maintenance order statuses between their table values and the enumerator.</summary>
    public static class MaintenanceOrderStatusConverter
    {
        public static MaintenanceOrderStatus Convert(string value)
        {
            object field = FieldValueConverter.ToFieldType(value, typeof(MaintenanceOrderStatus));
            return field == null ? default(MaintenanceOrderStatus) : (MaintenanceOrderStatus)field;
        }

        public static MaintenanceOrderStatus Convert(object value)
        {
            return Convert(System.Convert.ToString(value));
        }

        public static string Convert(MaintenanceOrderStatus value)
        {
            return (string)FieldValueConverter.ToDatabase(value);
        }
    }

    /// <summary>Follow-up sources between their table values and the enumerator.</summary>
    public static class FollowUpSourceConverter
    {
        public static FollowUpSource Convert(string value)
        {
            object field = FieldValueConverter.ToFieldType(value, typeof(FollowUpSource));
            return field == null ? default(FollowUpSource) : (FollowUpSource)field;
        }

        public static FollowUpSource Convert(object value)
        {
            return Convert(System.Convert.ToString(value));
        }

        public static string Convert(FollowUpSource value)
        {
            return (string)FieldValueConverter.ToDatabase(value);
        }
    }

    /// <summary>Confidence ratings between their table values (V, I, D) and the enumerator.</summary>
    public static class ConfidenceRatingConverter
    {
        public static ConfidenceRating Convert(string value)
        {
            object field = FieldValueConverter.ToFieldType(value, typeof(ConfidenceRating));
            return field == null ? default(ConfidenceRating) : (ConfidenceRating)field;
        }

        public static string Convert(ConfidenceRating value)
        {
            return (string)FieldValueConverter.ToDatabase(value);
        }
    }
}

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

        /// <summary>The status of a checklist line's code; an unknown or empty code gives the enum's first value.</summary>
        public static MeterReading.MeterReadingStatus ToStatus(string value)
        {
            return ToEnum<MeterReading.MeterReadingStatus>(value);
        }

        internal static T ToEnum<T>(string value) where T : struct
        {
            try
            {
                return (T)(CylaLia.ProcessForce.API.Core.FieldValueConverter.ToFieldType(value ?? string.Empty, typeof(T)) ?? default(T));
            }
            catch (System.FormatException)
            {
                return default(T);
            }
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

        /// <summary>The status of a checklist line's code (by name); another code gives Open.</summary>
        public static InspectionReadingStatus ToStatus(string value)
        {
            return MeterReadingStatusConverter.ToEnum<InspectionReadingStatus>(value);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>
    /// Maintenance order types as the orders and templates hold them (U_MOType: MR, SR, CR, NR, BR, PR,
    /// codes the API keeps as text, like the priorities above).
    /// </summary>
    public static class MaintenanceOrderTypeConverter
    {
        public static string Convert(object value)
        {
            return MaintenanceOrderPriorityConverter.Convert(value);
        }
    }
}
