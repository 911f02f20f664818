using System;

namespace CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data
{
    /// <summary>
    /// The costs of a row of the costed bill of materials, per unit of the final good: this level (ATL), lower
    /// level (LL), co-product and scrap adjustment (CA) and total (TC), each as material, resources, fixed and
    /// variable overhead and their total.
    /// </summary>
    public class CostValues
    {
        public double AtlMaterial { get; set; }
        public double AtlResources { get; set; }
        public double AtlFixedOverHead { get; set; }
        public double AtlVariableOverHead { get; set; }
        public double AtlTotal { get { return AtlMaterial + AtlResources + AtlFixedOverHead + AtlVariableOverHead; } }
        public double LlMaterial { get; set; }
        public double LlResources { get; set; }
        public double LlFixedOverHead { get; set; }
        public double LlVariableOverHead { get; set; }
        public double LlTotal { get { return LlMaterial + LlResources + LlFixedOverHead + LlVariableOverHead; } }
        public double CaMaterial { get; set; }
        public double CaResources { get; set; }
        public double CaFixedOverHead { get; set; }
        public double CaVariableOverHead { get; set; }
        public double CaTotal { get { return CaMaterial + CaResources + CaFixedOverHead + CaVariableOverHead; } }
        /// <summary>Total: this level and lower level, less the co-product and scrap adjustment.</summary>
        public double TcMaterial { get { return AtlMaterial + LlMaterial - CaMaterial; } }
        public double TcResources { get { return AtlResources + LlResources - CaResources; } }
        public double TcFixedOverHead { get { return AtlFixedOverHead + LlFixedOverHead - CaFixedOverHead; } }
        public double TcVariableOverHead { get { return AtlVariableOverHead + LlVariableOverHead - CaVariableOverHead; } }
        public double TcTotal { get { return TcMaterial + TcResources + TcFixedOverHead + TcVariableOverHead; } }
    }

    /// <summary>An item row of the costed bill of materials tree (the bill itself, a component, a co-product or a scrap line).</summary>
    public abstract class BaseData
    {
        protected BaseData()
        {
            Guid = System.Guid.NewGuid().ToString();
            ParentGuid = string.Empty;
            Costing = new CostValues();
        }

        public string Guid { get; set; }
        public string ParentGuid { get; set; }
        public bool IsCollapsed { get; set; }
        public bool IsHidden { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string RevisionCode { get; set; }
        public string WarehouseCode { get; set; }
        /// <summary>The line's quantity per unit of the bill it belongs to (1 for the final good).</summary>
        public double Quantity { get; set; }
        public CostValues Costing { get; private set; }
        /// <summary>The row's total cost in a batch of the final good (its total cost per unit times the batch size).</summary>
        public double TotalValue { get; set; }
    }

    /// <summary>A component without a bill of materials of its own.</summary>
    public class RawMaterial : BaseData
    {
    }

    /// <summary>A co-product line of a bill.</summary>
    public class Coproduct : BaseData
    {
    }

    /// <summary>A scrap line of a bill.</summary>
    public class Scrap : BaseData
    {
    }
}
