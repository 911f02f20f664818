using System;

namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// The value that stands in the database column for an enumerator value (e.g. "Y" for Yes).
    /// An enumerator value without it is stored under its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DatabaseValueAttribute : Attribute
    {
        public DatabaseValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        /// <summary>The value that stands in the database for the enumerator value (as the beans store it).</summary>
        public static string Of(Enum value)
        {
            return (string)Core.FieldValueConverter.ToDatabase(value);
        }
    }
}
