using System;
using System.Globalization;

namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    public partial interface IItemCostingCostingDetails
    {
        /// <summary>Recalculates the current line's overheads from its item cost and its totals.</summary>
        void Recalculate();
    }

    public partial interface IItemCostingRolledCostPrecision
    {
        decimal ATLMaterial { get; set; }
        decimal ATLFixOH { get; set; }
        decimal ATLVarOH { get; set; }
        decimal ATLTotal { get; set; }
        decimal TCMaterial { get; set; }
        decimal TCFixOH { get; set; }
        decimal TCVarOH { get; set; }
        decimal TCTotal { get; set; }
    }

    public partial class ItemCostingCostingDetails
    {
        /// <summary>
        /// The current line's overheads and total from its item cost: each percentage overhead is that
        /// percentage of the item cost (Fixed/Variable O/H % Cost), each overhead subtotal is its own
        /// value, its other value and its percentage cost, and the total is the item cost and both
        /// subtotals.
        /// </summary>
        public void Recalculate()
        {
            U_FixOHPrctCost = U_ItemCost * U_FixOHPrct / 100.0;
            U_VarOHPrctCost = U_ItemCost * U_VarOHPrct / 100.0;
            U_FixOHSubTotal = U_FixOH + U_FixOHOther + U_FixOHPrctCost;
            U_VarOHSubTotal = U_VarOH + U_VarOHOther + U_VarOHPrctCost;
            U_Total = U_ItemCost + U_FixOHSubTotal + U_VarOHSubTotal;
        }
    }

    public partial class ItemCostingRolledCostPrecision
    {
        // The rolled costs are kept as text to hold their full precision; these are them as numbers.
        public decimal ATLMaterial { get { return ToDecimal(U_ATLMaterial); } set { U_ATLMaterial = ToText(value); } }
        public decimal ATLFixOH { get { return ToDecimal(U_ATLFixOH); } set { U_ATLFixOH = ToText(value); } }
        public decimal ATLVarOH { get { return ToDecimal(U_ATLVarOH); } set { U_ATLVarOH = ToText(value); } }
        public decimal ATLTotal { get { return ToDecimal(U_ATLTotal); } set { U_ATLTotal = ToText(value); } }
        public decimal TCMaterial { get { return ToDecimal(U_TCMaterial); } set { U_TCMaterial = ToText(value); } }
        public decimal TCFixOH { get { return ToDecimal(U_TCFixOH); } set { U_TCFixOH = ToText(value); } }
        public decimal TCVarOH { get { return ToDecimal(U_TCVarOH); } set { U_TCVarOH = ToText(value); } }
        public decimal TCTotal { get { return ToDecimal(U_TCTotal); } set { U_TCTotal = ToText(value); } }

        private static decimal ToDecimal(string value)
        {
            return string.IsNullOrEmpty(value) ? 0m : decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string ToText(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
