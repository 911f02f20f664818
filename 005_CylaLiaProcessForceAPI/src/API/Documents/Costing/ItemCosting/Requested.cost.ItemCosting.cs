using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    public partial interface IItemCosting
    {
        /// <summary>Recalculates every costing details line (its overheads and total from its item cost).</summary>
        void RecalculateCostingDetails();

        /// <summary>Takes the costing details' share out of the used rolled costs of the warehouses (of every
        /// warehouse when none are given): their at-this-level material and overheads go to zero and the
        /// at-this-level and total costs drop by as much.</summary>
        void NeutralizeRolledCosts(List<string> warehouses = null);

        /// <summary>Puts the costing details' share into the used rolled costs of the warehouses (of every
        /// warehouse when none are given): each row gains its warehouse's used costing line's item cost on
        /// material, its fixed and variable overhead subtotals on the overheads, at this level and in the total
        /// cost, as the item costing screen moves them when a costing line is edited.</summary>
        void RecalculateRolledCosts(List<string> warehouses = null);
    }

    public partial class ItemCosting
    {
        public void RecalculateCostingDetails()
        {
            foreach (IItemCostingCostingDetails line in CostingDetails)
            {
                line.Recalculate();
            }
        }

        public void NeutralizeRolledCosts(List<string> warehouses = null)
        {
            foreach (IItemCostingRolledCostPrecision row in UsedRolledCosts(warehouses))
            {
                row.Neutralize();
            }
        }

        public void RecalculateRolledCosts(List<string> warehouses = null)
        {
            foreach (IItemCostingRolledCostPrecision row in UsedRolledCosts(warehouses))
            {
                IItemCostingCostingDetails line = CostingDetails.FirstOrDefault(x => x.DS_IsUsed && x.U_WhsCode == row.U_WhsCode);
                if (line == null)
                {
                    continue;
                }
                decimal material = (decimal)line.U_ItemCost, fixOH = (decimal)line.U_FixOHSubTotal, varOH = (decimal)line.U_VarOHSubTotal;
                row.ATLMaterial = row.ATLMaterial + material;
                row.ATLFixOH = row.ATLFixOH + fixOH;
                row.ATLVarOH = row.ATLVarOH + varOH;
                row.ATLTotal = row.ATLTotal + material + fixOH + varOH;
                row.TCMaterial = row.TCMaterial + material;
                row.TCFixOH = row.TCFixOH + fixOH;
                row.TCVarOH = row.TCVarOH + varOH;
                row.TCTotal = row.TCTotal + material + fixOH + varOH;
            }
        }

        private IEnumerable<IItemCostingRolledCostPrecision> UsedRolledCosts(List<string> warehouses)
        {
            return RolledCostPrecision.Where(x => x.DS_IsUsed && (warehouses == null || warehouses.Contains(x.U_WhsCode)));
        }
    }
}
