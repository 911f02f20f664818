using System;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// One field (column) of a UDO row: its database name, description, .NET type and value.
    /// Setting Value marks the field changed, so that Add and Update write it.
    /// </summary>
    public partial class FieldInformation
    {
        private object value;

        public FieldInformation(string databasePropertyName, string fieldDescription, Type fieldType)
        {
            DatabasePropertyName = databasePropertyName;
            FieldDescription = fieldDescription;
            FieldType = fieldType ?? typeof(object);
        }

        public string DatabasePropertyName { get; private set; }
        public string FieldDescription { get; internal set; }
        public Type FieldType { get; private set; }
        public bool IsChanged { get; internal set; }
        internal Action OnChanged { get; set; }

        public dynamic Value
        {
            get { return value; }
            set
            {
                this.value = FieldValueConverter.ToFieldType(value, FieldType);
                IsChanged = true;
                if (OnChanged != null)
                {
                    OnChanged();
                }
            }
        }

        /// <summary>Sets the value as any other (this API checks no field on its own).</summary>
        public void SetValueWithoutValidation(object newValue) { Value = newValue; }

        /// <summary>Sets the value as read from the database: converted, not marked changed.</summary>
        internal void Load(object raw)
        {
            value = FieldValueConverter.ToFieldType(raw, FieldType);
            IsChanged = false;
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public partial class FieldInformation
    {
        /// <summary>A field a line shows but its table does not hold (e.g. a partner's name); never saved.</summary>
        internal bool IsDisplay { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public partial class FieldInformation
    {
        /// <summary>Whether the field holds a time of day (a user field of the time edit type).</summary>
        public bool IsTime { get; internal set; }
    }
}
