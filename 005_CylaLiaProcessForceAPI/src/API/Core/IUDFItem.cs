using System;

namespace CylaLia.ProcessForce.API.Core
{
    public partial interface IUDFItem
    {
        /// <summary>The .NET type of the field's value (the scheduling board writes its cell by it).</summary>
        Type GetValueType();
    }

    public partial class FieldInformation
    {
        public Type GetValueType()
        {
            return FieldType;
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>A user-defined field of a UDO row: its name (U_...) and value.</summary>
    public partial interface IUDFItem
    {
        string Name { get; }

        dynamic Value { get; set; }
    }

    public partial class FieldInformation : IUDFItem
    {
        /// <summary>The field's database name.</summary>
        public string Name
        {
            get { return DatabasePropertyName; }
        }
    }
}
