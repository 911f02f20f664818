using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    // Written from the order's right-click handler (ManufacturingOrderContextMenuEventHandler.2): the planned
    // costs refreshed from the item costings, and the order screen made ready for a search.
    public partial interface IManufacturingOrder
    {
        void RefreshPlannedCosts(out List<Tuple<string, string>> itemsWithoutCosting);
    }

    public partial class ManufacturingOrder
    {
        /// <summary>
        /// Takes each item, co-product and scrap line's planned unit costs anew from the item costing of its
        /// item and revision in cost category 000: its cost, fixed and variable overhead (U_ItemCost,
        /// U_FixOHSubTotal, U_VarOHSubTotal) on the costing line of the line's warehouse, else on its first
        /// costing line. A line whose item has no costing keeps its costs; its item and revision are given back.
        /// </summary>
        public void RefreshPlannedCosts(out List<Tuple<string, string>> itemsWithoutCosting)
        {
            itemsWithoutCosting = new List<Tuple<string, string>>();
            foreach (IManufacturingOrderComponent lines in new IManufacturingOrderComponent[] { items, coproducts, scraps })
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    lines.SetCurrentLine(i);
                    if (string.IsNullOrEmpty(lines.U_ItemCode))
                        continue;
                    var costing = new ItemCosting(Token);
                    if (!costing.Get(lines.U_ItemCode, lines.U_Revision, "000") || costing.CostingDetails.Count == 0)
                    {
                        itemsWithoutCosting.Add(Tuple.Create(lines.U_ItemCode, lines.U_Revision));
                        continue;
                    }
                    int costingLine = 0;
                    for (int j = 0; j < costing.CostingDetails.Count; j++)
                    {
                        costing.CostingDetails.SetCurrentLine(j);
                        if (costing.CostingDetails.U_WhsCode == lines.U_WhsCode)
                        {
                            costingLine = j;
                            break;
                        }
                    }
                    costing.CostingDetails.SetCurrentLine(costingLine);
                    lines.U_ItemCost = costing.CostingDetails.U_ItemCost;
                    lines.U_FixedCost = costing.CostingDetails.U_FixOHSubTotal;
                    lines.U_VariableCost = costing.CostingDetails.U_VarOHSubTotal;
                }
            }
        }

        /// <summary>
        /// The order screen before a search: the edit fields, combo boxes and matrices that a finished or
        /// closed order locked (UISetFormByStatus) are editable again, so the search values can be typed.
        /// </summary>
        public static void FormModeChange(Form form)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                SAPbouiCOM.Item item = form.Items.Item(i);
                if (item.Type == BoFormItemTypes.it_EDIT || item.Type == BoFormItemTypes.it_MATRIX || item.Type == BoFormItemTypes.it_COMBO_BOX)
                    item.Enabled = true;
            }
        }
    }
}
