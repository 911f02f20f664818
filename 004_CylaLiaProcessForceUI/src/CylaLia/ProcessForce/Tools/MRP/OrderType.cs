/*
 * Models MRP order kinds as five fixed singleton objects, each pairing a number with a one-letter
 * code. Each constructor registers its instance in a static map that the explicit string
 * conversion searches, and ToString returns the code.
 */
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.MRP
{
    public sealed class OrderType
    {
        /// <summary>
        /// Must stay above the instances, because static fields initialize in text order; otherwise
        /// the constructors would find it null.
        /// </summary>
        private static readonly Dictionary<string, OrderType> Instances = new Dictionary<string, OrderType>(1);

        public static readonly OrderType PurchaseOrder = new OrderType(1, "P");
        public static readonly OrderType ManufacturingOrder =  new OrderType(2, "W");
        public static readonly OrderType InventoryTransferRequest =  new OrderType(3, "T");
        public static readonly OrderType PurchaseQuotation =  new OrderType(4, "Q");
        public static readonly OrderType PurchaseRequest =  new OrderType(5, "R");


        private readonly string Name;
        private readonly int Value;
        
        private OrderType(int value, string name)
        {
            this.Name = name;
            this.Value = value;
            if (Instances.ContainsKey(name))
                Instances[name] = this;
            else
                Instances.Add(name, this);
        }
        
        public override string ToString()
        {
            return this.Name;
        }
    
        /// <summary>
        /// Matches codes exactly and case-sensitively, so "W" gives ManufacturingOrder; unknown,
        /// empty or null input throws InvalidCastException.
        /// </summary>
        public static explicit operator OrderType(string value)
        {
            foreach (KeyValuePair<string, OrderType> kvp in Instances)
                if (kvp.Value.Name == value)
                    return kvp.Value;

            throw new System.InvalidCastException();
        }
    }
}
