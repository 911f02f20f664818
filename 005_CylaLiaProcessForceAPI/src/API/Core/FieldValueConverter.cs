/*
 * Turns a value read from the general service into the type of a bean property, and a property
 * value back into what the service stores. Enumerators travel as the text of their DatabaseValue
 * attribute, or as their member name when a member carries none.
 */
using System;
using System.Globalization;
using System.Reflection;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// Converts between the values of the general service (strings, numbers, dates) and the types
    /// of the bean properties (enumerators stored under their DatabaseValue).
    /// </summary>
    internal static class FieldValueConverter
    {
        public static object ToFieldType(object raw, Type fieldType)
        {
            if (raw == null || raw is DBNull)
            {
                return null;
            }
            // An int? property is treated as int here, so a raw int is returned unchanged.
            Type target = Nullable.GetUnderlyingType(fieldType) ?? fieldType;
            if (target == typeof(object) || target.IsInstanceOfType(raw))
            {
                return raw;
            }
            if (target.IsEnum)
            {
                string text = Convert.ToString(raw, CultureInfo.InvariantCulture);
                // Each public static field of an enum is one member. The first member whose
                // DatabaseValue or name equals the text wins.
                foreach (FieldInfo field in target.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var attribute = (DatabaseValueAttribute)Attribute.GetCustomAttribute(field, typeof(DatabaseValueAttribute));
                    if ((attribute != null && attribute.Value == text) || field.Name == text)
                    {
                        return field.GetValue(null);
                    }
                }
                // An empty text that matches no member means no value; any other unmatched text
                // fails.
                if (text.Length == 0)
                {
                    return null;
                }
                throw new FormatException(string.Format("{0} is no value of {1}.", text, target.Name));
            }
            if (target == typeof(string))
            {
                // Dates become text in a fixed invariant year-month-day hours:minutes:seconds
                // form, whatever the thread's culture.
                return raw is DateTime ? ((DateTime)raw).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(raw, CultureInfo.InvariantCulture);
            }
            // This is reached only for targets other than string, so an empty text gives null
            // instead of failing in ChangeType.
            if (raw is string && ((string)raw).Length == 0)
            {
                return null;
            }
            if (target == typeof(DateTime) && raw is int)
            {
                // A time field holds hours and minutes as one number (800 for 8:00).
                return new DateTime(1899, 12, 30, (int)raw / 100, (int)raw % 100, 0);
            }
            // Conversion uses the invariant culture, so "1.5" becomes 1.5 for a double whatever
            // the thread's culture.
            return Convert.ChangeType(raw, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null stays null. An enum member becomes its DatabaseValue, or its name when it has none.
        /// Any other value is passed through unchanged.
        /// </summary>
        public static object ToDatabase(object value)
        {
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            if (type.IsEnum)
            {
                FieldInfo field = type.GetField(Enum.GetName(type, value));
                var attribute = (DatabaseValueAttribute)Attribute.GetCustomAttribute(field, typeof(DatabaseValueAttribute));
                return attribute != null ? attribute.Value : field.Name;
            }
            return value;
        }
    }
}
