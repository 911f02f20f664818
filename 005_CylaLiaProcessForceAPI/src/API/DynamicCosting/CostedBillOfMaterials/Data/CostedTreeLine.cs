/*
 * Flattens a bill of materials into the costed tree's rows, depth first. GetLines starts at level
 * 0, and AddBill writes the bill's raw materials, co-products and scrap in that order, recursing
 * into each semi good right after its row. It then writes each chosen routing, its operations and
 * their resources. Operation and resource rows are re-parented under the row above them.
 * Routing-side costs come from the static getters, so every row holds stored roll-up values.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data
{
    /// <summary>
    /// A row of the costed tree as it is stored (the item costing's costed bill of materials lines, a saved costed
    /// bill of materials' lines): the final good's lines at level 0, each semi good's one below it; a routing at its
    /// bill's lines' level, its operations one below and their resources two. Types: SA semi good, RM raw material,
    /// CP co-product, SC scrap, RTG routing, OPR operation, RSC resource. Costs are static (as the roll-up stores them).
    /// </summary>
    public class CostedTreeLine
    {
        public int Level { get; private set; }
        public string Type { get; private set; }
        public string Guid { get; private set; }
        public string ParentGuid { get; private set; }
        public string BomCode { get; private set; }
        public string ItemCode { get; private set; }
        public string RevisionCode { get; private set; }
        public string WarehouseCode { get; private set; }
        public string RoutingCode { get; private set; }
        public string OperationCode { get; private set; }
        public string ResourceCode { get; private set; }
        public double Quantity { get; private set; }
        /// <summary>
        /// Set only on resource rows: the static queue, setup, run and stock seconds summed, as
        /// invariant-culture text.
        /// </summary>
        public string ResourceTimeInSeconds { get; private set; }
        /// <summary>
        /// Item rows take the component's Costing. Routing-side rows get a new one holding only the
        /// three static cost sums.
        /// </summary>
        public CostValues Costing { get; private set; }

        /// <summary>The lines of the bill's tree, costed on the routing given (empty: the roll-up default routings).</summary>
        public static List<CostedTreeLine> GetLines(BillOfMaterials billOfMaterials, string routingCode)
        {
            var lines = new List<CostedTreeLine>();
            // The routing code applies to this top bill only. The semi goods below it get the
            // empty code.
            AddBill(lines, billOfMaterials, 0, routingCode);
            return lines;
        }

        private static void AddBill(List<CostedTreeLine> lines, BillOfMaterials bom, int level, string routingCode)
        {
            // Each component becomes one row at the bill's level. A semi good's own rows follow
            // straight after it, one level deeper, before the next component.
            foreach (BaseData data in bom.RawMaterials.Concat(bom.Coproducts).Concat(bom.Scrap))
            {
                var sub = data as BillOfMaterials;
                // A BillOfMaterials component is tested first, so it is "SA" whatever else it is.
                // Anything that is neither a co-product nor scrap falls back to "RM".
                lines.Add(new CostedTreeLine
                {
                    Level = level,
                    Type = sub != null ? "SA" : data is Coproduct ? "CP" : data is Scrap ? "SC" : "RM",
                    Guid = data.Guid,
                    ParentGuid = bom.Guid,
                    BomCode = bom.Code,
                    ItemCode = data.ItemCode,
                    RevisionCode = data.RevisionCode,
                    WarehouseCode = data.WarehouseCode,
                    Quantity = data.Quantity,
                    Costing = data.Costing,
                });
                if (sub != null)
                {
                    // The empty code makes nested bills use their roll-up default routings.
                    AddBill(lines, sub, level + 1, string.Empty);
                }
            }
            // With an empty or null code, every routing flagged as roll-up default is written;
            // otherwise every routing whose code matches. With no match, no routing rows are
            // written.
            foreach (Routing routing in bom.Routings.Where(r => string.IsNullOrEmpty(routingCode) ? r.IsRollUpDefault : r.RoutingCode == routingCode))
            {
                // The routing row stays at the bill's level with the bill as parent, and has no
                // quantity or item code.
                lines.Add(Resources("RTG", level, routing.Guid, bom, routing.RoutingCode, null, null, routing.GetStaticAtlResourceCosts(), routing.GetStaticAtlFixedOverHeadCosts(), routing.GetStaticAtlVariableOverHeadCosts(), null));
                foreach (Operation operation in routing.Operations)
                {
                    lines.Add(Resources("OPR", level + 1, operation.Guid, bom, routing.RoutingCode, operation.OperationCode, null, operation.GetStaticAtlResourceCosts(), operation.GetStaticAtlFixedOverHeadCosts(), operation.GetStaticAtlVariableOverHeadCosts(), null));
                    // Resources parents the row to the bill, so this moves the operation under its
                    // routing. It must follow the Add, because it changes the last row.
                    lines.Last().ParentGuid = routing.Guid;
                    foreach (Resource resource in operation.Resources)
                    {
                        // Static seconds per unit of the final good; for example, 60 queue, 120
                        // setup, 30.5 run and 0 stock give 210.5, written "210.5" in any culture.
                        double seconds = resource.QueueTimeInSeconds + resource.SetupTimeInSeconds + resource.RunTimeInSeconds + resource.StockTimeInSeconds;
                        lines.Add(Resources("RSC", level + 2, resource.Guid, bom, routing.RoutingCode, operation.OperationCode, resource.ResourceCode, resource.GetStaticAtlResourceCosts(), resource.GetStaticAtlFixedOverHeadCosts(), resource.GetStaticAtlVariableOverHeadCosts(), seconds.ToString(CultureInfo.InvariantCulture)));
                        // Same re-parenting, this time under the operation.
                        lines.Last().ParentGuid = operation.Guid;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a routing-side row with the bill as parent; callers change ParentGuid for
        /// operations and resources.
        /// </summary>
        private static CostedTreeLine Resources(string type, int level, string guid, BillOfMaterials bom, string routingCode, string operationCode, string resourceCode, double resources, double fixedOverHead, double variableOverHead, string seconds)
        {
            var costing = new CostValues { AtlResources = resources, AtlFixedOverHead = fixedOverHead, AtlVariableOverHead = variableOverHead };
            return new CostedTreeLine
            {
                Level = level,
                Type = type,
                Guid = guid,
                ParentGuid = bom.Guid,
                BomCode = bom.Code,
                RoutingCode = routingCode,
                OperationCode = operationCode,
                ResourceCode = resourceCode,
                ResourceTimeInSeconds = seconds,
                Costing = costing,
            };
        }
    }
}
