/*
 * Holds one overhead cost entry for item costing as a mutable record of code, name and overhead
 * type from the item costing API, with optional subtype and value.
 */
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;

namespace CylaLia.ProcessForce.Tools.OverheadCosts {

    internal class OverheadCostDefinition {

        public string Code { get; set; }

        public string Name { get; set; }

        public OverheadType Type { get; set; }

        public OverheadSubtype Subtype { get; set; }

        public double Value { get; set; }

        /// <summary>
        /// Leaves Subtype at its enum default and Value at 0, so callers must set both afterwards
        /// if they matter.
        /// </summary>
        public OverheadCostDefinition(string code, string name, OverheadType type) {
            Code = code;
            Name = name;
            Type = type;
        }

        /// <summary>
        /// Chains to the three-argument constructor first, so code, name and type are assigned
        /// before subtype and value.
        /// </summary>
        public OverheadCostDefinition(string code, string name, OverheadType type, OverheadSubtype subtype, double value) :
            this(code, name, type) {
            Subtype = subtype;
            Value = value;
        }
    }
}
