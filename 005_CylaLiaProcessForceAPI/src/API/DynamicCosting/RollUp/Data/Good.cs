using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data
{
    /// <summary>A good (item and revision) a costing calculation costed: its costing per cost category.</summary>
    public class Good
    {
        public Dictionary<string, GoodCosting> Costing { get; } = new Dictionary<string, GoodCosting>();
    }

    /// <summary>A good's costing in a cost category: its rolled costs.</summary>
    public class GoodCosting
    {
        public List<Rolled> Rolled { get; } = new List<Rolled>();
    }

    /// <summary>A rolled cost: the total cost per unit by part.</summary>
    public class Rolled
    {
        public decimal TcMaterial { get; set; }
        public decimal TcResources { get; set; }
        public decimal TcFixedOverhead { get; set; }
        public decimal TcVariableOverhead { get; set; }
        public decimal TcTotal { get; set; }
    }

    /// <summary>How a roll-up costs co-products: at their actual cost or at their own co-product cost.</summary>
    public enum CoproductCalculationType
    {
        None,
        ByActualCost,
        ByCoproductCost,
    }

    /// <summary>How a roll-up costs scrap: at its actual cost or at its own scrap cost.</summary>
    public enum ScrapCalculationType
    {
        None,
        ByActualCost,
        ByScrapCost,
    }
}
