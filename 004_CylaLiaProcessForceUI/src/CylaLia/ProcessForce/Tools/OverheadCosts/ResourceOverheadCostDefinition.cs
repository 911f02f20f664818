/*
 * Holds one overhead cost entry for resource costing, using the OverheadType and OverheadSubtype
 * enums from the resource costing API rather than those used for item costing.
 */
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;

namespace CylaLia.ProcessForce.Tools.OverheadCosts {

    internal class ResourceOverheadCostDefinition {

        public string Code { get; set; }

        public string Name { get; set; }

        public OverheadType Type { get; set; }

        public OverheadSubtype Subtype { get; set; }

        public double Value { get; set; }

        /// <summary>
        /// Leaves Subtype at its enum default and Value at 0.
        /// </summary>
        public ResourceOverheadCostDefinition(string code, string name, OverheadType type) {
            Code = code;
            Name = name;
            Type = type;
        }

        /// <summary>
        /// Chains to the shorter constructor, then adds subtype and value.
        /// </summary>
        public ResourceOverheadCostDefinition(string code, string name, OverheadType type, OverheadSubtype subtype, double value) :
            this(code, name, type) {
            Subtype = subtype;
            Value = value;
        }
    }
}
