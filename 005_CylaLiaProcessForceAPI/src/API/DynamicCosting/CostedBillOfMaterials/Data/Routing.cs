using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data
{
    /// <summary>
    /// A routing of a bill in the costed tree with its operations. Its costs are those of its operations'
    /// resources: dynamic ones per unit of the bill for the batch size and yield given, static ones as the
    /// roll-up stores them (a batch of the bill's quantity, no yield) per unit of the final good.
    /// </summary>
    public class Routing
    {
        public Routing()
        {
            Guid = System.Guid.NewGuid().ToString();
            ParentGuid = string.Empty;
            Operations = new List<Operation>();
        }

        public string Guid { get; set; }
        public string ParentGuid { get; set; }
        public bool IsCollapsed { get; set; }
        public bool IsHidden { get; set; }
        public string RoutingCode { get; set; }
        public string RoutingName { get; set; }
        /// <summary>The bill's routing that the roll-up costs (U_IsRollUpDefault).</summary>
        public bool IsRollUpDefault { get; set; }
        public List<Operation> Operations { get; private set; }

        public void Expand()
        {
            IsCollapsed = false;
        }

        public void Collapse()
        {
            IsCollapsed = true;
        }

        public double GetAtlResourceCosts(double batchSize, double yield, double parentQty, bool isDynamic)
        {
            return Operations.Sum(operation => operation.GetAtlResourceCosts(batchSize, yield, parentQty, isDynamic));
        }

        public double GetAtlFixedOverHeadCosts(double batchSize, double yield, double parentQty, bool isDynamic)
        {
            return Operations.Sum(operation => operation.GetAtlFixedOverHeadCosts(batchSize, yield, parentQty, isDynamic));
        }

        public double GetAtlVariableOverHeadCosts(double batchSize, double yield, double parentQty, bool isDynamic)
        {
            return Operations.Sum(operation => operation.GetAtlVariableOverHeadCosts(batchSize, yield, parentQty, isDynamic));
        }

        public double GetStaticAtlResourceCosts()
        {
            return Operations.Sum(operation => operation.GetStaticAtlResourceCosts());
        }

        public double GetStaticAtlFixedOverHeadCosts()
        {
            return Operations.Sum(operation => operation.GetStaticAtlFixedOverHeadCosts());
        }

        public double GetStaticAtlVariableOverHeadCosts()
        {
            return Operations.Sum(operation => operation.GetStaticAtlVariableOverHeadCosts());
        }
    }

    /// <summary>An operation of a routing in the costed tree with its resources; its costs are its resources'.</summary>
    public class Operation
    {
        public Operation()
        {
            Guid = System.Guid.NewGuid().ToString();
            ParentGuid = string.Empty;
            Resources = new List<Resource>();
        }

        public string Guid { get; set; }
        public string ParentGuid { get; set; }
        public bool IsCollapsed { get; set; }
        public bool IsHidden { get; set; }
        public string OperationCode { get; set; }
        public string OperationName { get; set; }
        public int Sequence { get; set; }
        /// <summary>The bill's yield does not apply to the operation (U_IgnoreYield).</summary>
        public bool IgnoreYield { get; set; }
        public List<Resource> Resources { get; private set; }

        public void Expand()
        {
            IsCollapsed = false;
        }

        public void Collapse()
        {
            IsCollapsed = true;
        }

        public double GetAtlResourceCosts(double batchSize, double yield, double parentQty, bool isDynamic)
        {
            return Resources.Sum(resource => resource.GetAtlResourceCosts(batchSize, this, yield, parentQty, isDynamic));
        }

        public double GetAtlFixedOverHeadCosts(double batchSize, double yield, double parentQty, bool isDynamic)
        {
            return Resources.Sum(resource => resource.GetAtlFixedOverHeadCosts(batchSize, this, yield, parentQty, isDynamic));
        }

        public double GetAtlVariableOverHeadCosts(double batchSize, double yield, double parentQty, bool isDynamic)
        {
            return Resources.Sum(resource => resource.GetAtlVariableOverHeadCosts(batchSize, this, yield, parentQty, isDynamic));
        }

        public double GetStaticAtlResourceCosts()
        {
            return Resources.Sum(resource => resource.GetStaticAtlResourceCosts());
        }

        public double GetStaticAtlFixedOverHeadCosts()
        {
            return Resources.Sum(resource => resource.GetStaticAtlFixedOverHeadCosts());
        }

        public double GetStaticAtlVariableOverHeadCosts()
        {
            return Resources.Sum(resource => resource.GetStaticAtlVariableOverHeadCosts());
        }
    }
}
