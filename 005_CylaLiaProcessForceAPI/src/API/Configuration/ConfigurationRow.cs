/*
 * Reads named fields of the configuration table's record into a case-insensitive dictionary. It
 * converts each field to text or to a whole number, giving empty text or 0 for a field that is
 * absent or null; for numbers, empty text also gives 0.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Configuration
{
    /// <summary>Reads fields of the add-on's configuration record (table @DORBEFEN_CONFIG).</summary>
    internal static class ConfigurationRow
    {
        public const string Table = "@DORBEFEN_CONFIG";

        /// <summary>The fields of the configuration record; empty when there is none yet.</summary>
        public static Dictionary<string, object> Read(string token, params string[] fields)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            var qm = new QueryManager();
            qm.SimpleTableName = Table;
            qm.SetSimpleResultFields(fields);
            using (CTRecordset rs = qm.ExecuteSimpleParameters(token))
            {
                // With no record, no field is put in the dictionary, so Text and Number fall back
                // to their empty results.
                if (rs.RecordCount > 0)
                {
                    foreach (string field in fields)
                    {
                        object value = rs.Fields.Item(field).Value;
                        // Database nulls are stored as null, so the readers treat them like
                        // missing fields.
                        values[field] = value is DBNull ? null : value;
                    }
                }
            }
            return values;
        }

        public static string Text(Dictionary<string, object> values, string field)
        {
            object value;
            return values.TryGetValue(field, out value) && value != null ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
        }

        public static int Number(Dictionary<string, object> values, string field)
        {
            object value;
            // Empty text is tested first because Convert.ToInt32 throws on it: "12" gives 12,
            // while "" gives 0.
            return values.TryGetValue(field, out value) && value != null && !(value is string && ((string)value).Length == 0) ? Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) : 0;
        }
    }
}
