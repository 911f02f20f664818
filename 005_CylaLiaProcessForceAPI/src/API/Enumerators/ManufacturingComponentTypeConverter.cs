using System;
using System.Reflection;

namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>Reads a component type from the code the grids and tables hold ("IT", "CP", "SC", "PH", "RS") or from its name.</summary>
    public static class ManufacturingComponentTypeConverter
    {
        /// <summary>False (and None) for an empty or unknown text.</summary>
        public static bool Convert(string text, out ManufacturingComponentType type)
        {
            type = ManufacturingComponentType.None;
            if (string.IsNullOrEmpty(text))
                return false;
            text = text.Trim();
            foreach (FieldInfo field in typeof(ManufacturingComponentType).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = (DatabaseValueAttribute)Attribute.GetCustomAttribute(field, typeof(DatabaseValueAttribute));
                if ((attribute != null && attribute.Value.Length > 0 && attribute.Value == text) || field.Name == text)
                {
                    type = (ManufacturingComponentType)field.GetValue(null);
                    return type != ManufacturingComponentType.None;
                }
            }
            return false;
        }
    }
}
