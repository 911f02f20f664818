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
