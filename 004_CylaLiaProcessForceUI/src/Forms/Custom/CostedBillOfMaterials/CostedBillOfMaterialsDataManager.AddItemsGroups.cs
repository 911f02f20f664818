/*
 * Builds one summary row of standard costs for a bill of materials and appends it to an XML row
 * element. For each item line with an item code, it looks up that item's per-piece material, fixed
 * overhead and variable overhead costs and scales them by the line's share of the bill's quantity.
 * It sums these into three totals, then writes them as one record labelled with the item type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Design;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BillOfMaterialsUdf;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI;
using Xml = System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    using BillOfMaterials = CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    public partial class CostedBillOfMaterialsDataManager
    {
        private static void AddItemsGroups(
            Xml.XElement rowElement,
            NodeType itemType,
            BillOfMaterials.IBillOfMaterial sourceUdo,
            string costCategory)
        {
            // Totals start at zero, so a bill with no item lines, or only lines without a code,
            // gives a row of zeros.
            double totalMaterialPiece = 0;
            double totalVariableStandardOverhead = 0;
            double totalFixStandardOverhead = 0;

            foreach (BillOfMaterials.IBillOfMaterialItems itemLine in sourceUdo.Items)
            {
                if (!string.IsNullOrEmpty(itemLine.U_ItemCode))
                {
                    // Per-piece costs are scaled by this ratio, e.g. U_Result 4 with U_Quantity 2
                    // gives 2, so each piece cost counts twice.
                    double ratioBOM = itemLine.U_Result / sourceUdo.U_Quantity;

                    // The costing lookup is keyed by item code, cost category, warehouse and
                    // revision, and the recordset is disposed after each line.
                    using (CTRecordset recordSet = GetItemCostingDb(itemLine.U_ItemCode, costCategory, itemLine.U_WhsCode, itemLine.U_Revision))
                    {
                        var standardCostPP = ItemUtils.GetDoublePrcesision(recordSet.Fields.Item("U_ATLMaterial").Value);
                        var fixStandardOverhead = ItemUtils.GetDoublePrcesision(recordSet.Fields.Item("U_ATLFixOH").Value);
                        var variableStandardOverheadValuePP = ItemUtils.GetDoublePrcesision(recordSet.Fields.Item("U_ATLVarOH").Value);

                        var ItemName = GetItemName(itemLine.U_ItemCode);
                        var ItemUnitOfMeasure = GetItemUnitOfMeasure(itemLine.U_ItemCode);

                        // With a material cost of 1.5 per piece and a ratio of 2, this adds 3 to
                        // the material total.
                        totalMaterialPiece += (double)(standardCostPP * ratioBOM);
                        totalVariableStandardOverhead += (double)(variableStandardOverheadValuePP * ratioBOM);
                        totalFixStandardOverhead += (double)(fixStandardOverhead * ratioBOM);
                    }
                }
            }

            // The label is the item type prefixed with "+ ", and the grand total is the sum of the
            // three running totals.
            var parentElement = CreateRecordElement(
                string.Empty,
                "+ " + itemType.ToString(),
                string.Empty,
                string.Empty,
                itemType.ToString(),
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                FormatStringNumeric(totalMaterialPiece, AccuracyType.TotalsAccuracy),
                FormatStringNumeric(totalFixStandardOverhead, AccuracyType.TotalsAccuracy),
                FormatStringNumeric(totalVariableStandardOverhead, AccuracyType.TotalsAccuracy),
                FormatStringNumeric(totalMaterialPiece + totalFixStandardOverhead + totalVariableStandardOverhead, AccuracyType.TotalsAccuracy),
                string.Empty);
            // Each call appends exactly one summary row.
            rowElement.Add(parentElement);
        }
    }
}
