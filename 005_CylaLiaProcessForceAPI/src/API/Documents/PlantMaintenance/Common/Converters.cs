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
