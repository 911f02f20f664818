using System;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>
    /// Durations of the plant maintenance documents (U_Duration, U_HoursPerDay, U_EstimatedDuration):
    /// the tables hold whole seconds (numeric fields, as the screens read them with
    /// TimeSpan.FromSeconds); the beans show them as TimeSpan.
    /// </summary>
    internal static class DurationField
    {
        public static TimeSpan Get(FieldDictionary fields, [CallerMemberName] string field = null)
        {
            object value = fields[field].Value;
            return value == null || (value is string text && text.Trim().Length == 0) ? TimeSpan.Zero : TimeSpan.FromSeconds(Convert.ToDouble(value));
        }

        public static void Set(FieldDictionary fields, TimeSpan value, [CallerMemberName] string field = null)
        {
            fields[field].Value = (int)Math.Round(value.TotalSeconds);
        }
    }
}
