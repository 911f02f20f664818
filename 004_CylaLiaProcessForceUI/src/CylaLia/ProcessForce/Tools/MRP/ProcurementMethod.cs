/*
 * Applies the same registry-backed pattern to a three-value procurement method. Each static
 * instance registers itself by code when the type initializes, and the explicit string cast maps a
 * registered code such as "B" or "M" back to that single instance, throwing InvalidCastException
 * for unregistered text.
 */
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.MRP
{
    public sealed class ProcurementMethod
    {
        /// <summary>
        /// Declared before the instances so that it already exists when their constructors register
        /// into it.
        /// </summary>
        private static readonly Dictionary<string, ProcurementMethod> Instances
            = new Dictionary<string, ProcurementMethod>(1);

        private readonly string Name;
        private readonly int Value;

        public static readonly ProcurementMethod Unknown = new ProcurementMethod(1, "");
        public static readonly ProcurementMethod Buy = new ProcurementMethod(2, "B");
        public static readonly ProcurementMethod Make = new ProcurementMethod(3, "M");


        private ProcurementMethod(int value, string name)
        {
            Name = name;
            Value = value;

            if (Instances.ContainsKey(name))
            {
                Instances[name] = this;
            }
            else
            {
                Instances.Add(name, this);
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// (ProcurementMethod)"M" returns Make itself, so results compare equal by reference to the
        /// static fields.
        /// </summary>
        public static explicit operator ProcurementMethod(string value)
        {
            ProcurementMethod procurementMethod = null;
            if (!Instances.TryGetValue(value, out procurementMethod))
            {
                throw new InvalidCastException();
            }
            else
            {
                return procurementMethod;
            }
        }
    }
}
