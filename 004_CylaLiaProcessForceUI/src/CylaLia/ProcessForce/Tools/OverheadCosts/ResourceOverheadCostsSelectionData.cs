/*
 * Bundles the criteria for picking resource overhead costs: a resource costing code, a resource
 * time type, and an overhead type and subtype from the resource costing API.
 */
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;

namespace CylaLia.ProcessForce.Tools.OverheadCosts {

    internal class ResourceOverheadCostsSelectionData {

        public string ResourceCostingCode { get; set; }

        public ResourceTimeType ResourceTimeType { get; set; }

        public OverheadType Type { get; set; }

        public OverheadSubtype Subtype { get; set; }

        /// <summary>
        /// Every property is set here, but the public setters let callers change any criterion
        /// after construction.
        /// </summary>
        public ResourceOverheadCostsSelectionData(string rscCostingCode, ResourceTimeType resourceTimeType,
                                                  OverheadType type, OverheadSubtype subtype) {

            // The rscCostingCode argument is stored under the ResourceCostingCode name.
            ResourceCostingCode = rscCostingCode;
            ResourceTimeType = resourceTimeType;
            Type = type;
            Subtype = subtype;
        }
    }
}
