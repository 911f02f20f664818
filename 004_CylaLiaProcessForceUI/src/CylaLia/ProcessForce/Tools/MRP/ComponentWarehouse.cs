/*
 * Defines a fixed set of ComponentWarehouse values, each registered under its short name so that
 * ToString and the explicit string cast round-trip between an instance and its text.
 */
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.MRP
{
    [Log]
    public sealed class ComponentWarehouse
    {
        private readonly string Name;
        private readonly int Value;
        /// <summary>
        /// Declared above the instances because static fields initialise in textual order; placed
        /// below them, the constructors would find it null.
        /// </summary>
        private static readonly Dictionary<string, ComponentWarehouse> Instances = new Dictionary<string, ComponentWarehouse>(1);
        public static readonly ComponentWarehouse Unknown = new ComponentWarehouse(1, string.Empty);
        public static readonly ComponentWarehouse FromBillOfMaterialsLine = new ComponentWarehouse(2, @"B");
        public static readonly ComponentWarehouse FromParentItemDocumentLine = new ComponentWarehouse(3, "P");

        private ComponentWarehouse(int value, string name)
        {
            Name = name;
            Value = value;

            // A duplicate name replaces the earlier entry, leaving the earlier instance
            // unreachable by cast.
            if (Instances.ContainsKey(name))
                Instances[name] = this;
            else
                Instances.Add(name, this);
        }

        public override string ToString()
        {
            return Name;
        }

        public static explicit operator ComponentWarehouse(string value)
        {
            ComponentWarehouse defaultInstance = null;
            // Lookup is case-sensitive: "B" returns FromBillOfMaterialsLine, while "b" throws
            // InvalidCastException.
            if (Instances.TryGetValue(value, out defaultInstance))
                return defaultInstance;
            else
                throw new System.InvalidCastException();
        }
    }
}
