using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    public partial interface IItemCosting
    {
        /// <summary>The key (Code) of the costing's cost category (@DORBEFEN_OCCT by its U_CostCode); empty when there is none.</summary>
        string DS_CostCategoryTableCode { get; }

        /// <summary>The routing of the item's bill of materials that its costs roll up with (U_IsRollUpDefault "Y"); empty when there is none.</summary>
        string DS_DefaultRoutingCode { get; }

        /// <summary>Updates the costs: each costing line takes its item cost anew from its cost type, as the
        /// item costing screen fills it when the type is picked (actual cost: the item's cost for FIFO, moving
        /// average and batch valued items outside cost category 000; price list: the item's price in the line's
        /// price list; manual: kept), is recalculated, and the rolled costs take the lines' new share.</summary>
        Result Refresh();

        /// <summary>The same update under the new costing.</summary>
        Result Refresh2();

        /// <summary>Puts the costing details' share into the used rolled costs of the warehouse.</summary>
        void RecalculateRolledCostsForWarehouse(string warehouse);
    }

    public partial interface IItemCostingRolledCostPrecision
    {
        /// <summary>Takes the costing details' share out of the current row: its at-this-level material and
        /// overheads go to zero and the at-this-level and total costs drop by as much.</summary>
        void Neutralize();
    }

    public partial class ItemCosting
    {
        public string DS_CostCategoryTableCode
        {
            get { return QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OCCT", "Code", "U_CostCode", U_CostCategoryCode) ?? string.Empty; }
        }

        public string DS_DefaultRoutingCode
        {
            get
            {
                return QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_BOM11", "U_RtgCode",
                    new[] { "Code", "U_IsRollUpDefault" }, new object[] { DS_BomTableCode, "Y" }) ?? string.Empty;
            }
        }

        public Result Refresh()
        {
            string valuation = DS_ItemValuationMethod;
            bool perWarehouse = CostingTools.GetIsItemCostManagedPerWarehouse(Token);
            foreach (IItemCostingCostingDetails line in CostingDetails)
            {
                switch (line.U_Type)
                {
                    case "AC":
                    case "AN":
                        if ((valuation == "F" || valuation == "A" || valuation == "B") && U_CostCategoryCode != "000")
                        {
                            line.U_ItemCost = CostingTools.GetCostingPrice(Token, U_ItemCode, perWarehouse ? line.U_WhsCode : "");
                        }
                        break;
                    case "PL":
                    case "PN":
                        if (!string.IsNullOrEmpty(line.U_PriceList))
                        {
                            line.U_ItemCost = CylaLia.Core.DI.Tools.ItemUtils.GetPriceFormPriceList(Token, U_ItemCode, line.U_PriceList);
                        }
                        break;
                }
                line.Recalculate();
            }
            NeutralizeRolledCosts();
            RecalculateRolledCosts();
            return new Result();
        }

        public Result Refresh2()
        {
            return Refresh();
        }

        public void RecalculateRolledCostsForWarehouse(string warehouse)
        {
            RecalculateRolledCosts(new List<string> { warehouse });
        }
    }

    public partial class ItemCostingRolledCostPrecision
    {
        public void Neutralize()
        {
            decimal material = ATLMaterial, fixOH = ATLFixOH, varOH = ATLVarOH;
            ATLMaterial = 0m;
            ATLFixOH = 0m;
            ATLVarOH = 0m;
            ATLTotal = ATLTotal - material - fixOH - varOH;
            TCMaterial = TCMaterial - material;
            TCFixOH = TCFixOH - fixOH;
            TCVarOH = TCVarOH - varOH;
            TCTotal = TCTotal - material - fixOH - varOH;
        }
    }
}
