using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data
{
    /// <summary>
    /// A bill of materials in the costed tree: the final good, or a component that has a bill of its own (a
    /// semi good), with its components (raw materials and semi goods), co-products, scrap and routings.
    /// </summary>
    public class BillOfMaterials : BaseData
    {
        public BillOfMaterials()
        {
            RawMaterials = new List<BaseData>();
            Coproducts = new List<BaseData>();
            Scrap = new List<BaseData>();
            Routings = new List<Routing>();
        }

        /// <summary>The bill's code (@DORBEFEN_OBOM).</summary>
        public string Code { get; set; }
        public List<BaseData> RawMaterials { get; private set; }
        public List<BaseData> Coproducts { get; private set; }
        public List<BaseData> Scrap { get; private set; }
        public List<Routing> Routings { get; private set; }
        public bool HasRoutings { get { return Routings.Count > 0; } }
        /// <summary>The batch size its resources are costed for.</summary>
        public double BatchSize { get; set; }
        /// <summary>The bill's yield in percent (0: none given, taken as 100).</summary>
        public double Yield { get; set; }

        public void Expand()
        {
            IsCollapsed = false;
        }

        public void Collapse()
        {
            IsCollapsed = true;
        }
    }
}
