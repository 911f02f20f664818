/*
 * Defines the Origin values as registered singletons; the cast from string returns the instance
 * whose name matches, and ToString gives that name back.
 */
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.MRP
{
    [Log]
    public sealed class Origin
    {
        private readonly string Name;
        private readonly int Value;
        /// <summary>
        /// Must precede Mrp and Unknown, because their constructors add themselves to it during
        /// static initialisation.
        /// </summary>
        private static readonly Dictionary<string, Origin> Instances = new Dictionary<string, Origin>(1);
        public static readonly Origin Mrp = new Origin(1, "M");//MRP
        public static readonly Origin Unknown = new Origin(2, string.Empty);

        private Origin(int value, string name)
        {
            Name = name;
            Value = value;

            if (Instances.ContainsKey(name))
                Instances[name] = this;
            else
                Instances.Add(name, this);
        }

        public override string ToString()
        {
            return Name;
        }

        public static explicit operator Origin(string value)
        {
            Origin defaultInstance = null;
            // string.Empty maps to Unknown, and any other unregistered name throws
            // InvalidCastException.
            if (Instances.TryGetValue(value, out defaultInstance))
                return defaultInstance;
            else
                throw new System.InvalidCastException();
        }
    }
}
