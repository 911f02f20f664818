using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Costing.Data
{
    /// <summary>An item a cost roll-over selects: its code, its revisions and its valuation method.</summary>
    public class RollOverItem
    {
        public RollOverItem(string itemCode, List<Revision> revisions, ValuationMethod valuationMethod)
        {
            ItemCode = itemCode;
            Revisions = revisions;
            ValuationMethod = valuationMethod;
        }

        public string ItemCode { get; }

        public List<Revision> Revisions { get; }

        public ValuationMethod ValuationMethod { get; }
    }
}
