/*
 * Builds the coproduct, scrap and routing rows of a costed bill of materials as XML elements
 * placed around a row element the caller supplies. For each coproduct or scrap line that has an
 * item code, the costing recordset supplies item cost, fixed overhead and variable overhead, which
 * are multiplied by the line's U_Result quantity and shown as negative amounts. The group methods
 * add one summary child holding the summed totals to the row, while the item methods insert one
 * sibling per line directly after the row. Routings flagged as roll-up default become header
 * children, and small helpers wrap the warehouse, revision and costing queries.
 */
using System.Linq;
using System.Xml.Linq;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsDataManager
    {
        /// <summary>
        /// Looks up the warehouse name through ItemUtils, passing an empty string as the first
        /// argument.
        /// </summary>
        private static string GetWhsName(string whsCode)
        {
            return ProcessForce.API.Tools.ItemUtils.GetWarehouseName("", whsCode);
        }
        /// <summary>
        /// Forwards the arguments to the semi-good cost query in the same order as this method's
        /// parameters, with revision last.
        /// </summary>
        private static Core.DI.Database.CTRecordset GetSemiGoodCostingDb(string itemCode, string costCategory, string whsCode, string revision)
        {
            return new ProcessForce.API.Queries.CostedBillOfMaterials.CostedBillOfMaterialsQueries().GetSemiGoodCost("", itemCode, costCategory, whsCode, revision);
        }

        /// <summary>
        /// True when ItemUtils reports the item's revision as usable; IsSemiFinal makes the
        /// identical call and returns the same result.
        /// </summary>
        private static bool SemiFinal(ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterialItems item)
        {
            return ProcessForce.API.Tools.ItemUtils.CheckRevisionUsability("", item.U_ItemCode, item.U_Revision);
        }


        /// <summary>
        /// Appends one summary child for the whole coproduct collection. Lines with an empty item
        /// code are skipped, so with no coproducts the summary row still appears with all totals
        /// zero. Example: two coproducts with item cost 2 and 3, quantities 4 and 1 and no overhead
        /// give a material total of 11, shown as -11.
        /// </summary>
        private static void AddCoproductsGroups(XElement rowElement, NodeType nodeType, ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial sourceUdo, string costCategory)
        {
            double totalMaterialCost = 0, totalFixOhdCost = 0, totalVarOhdCost = 0, totalRowCost = 0;
            XElement nodeElement;
            foreach (var coproduct in sourceUdo.CoProducts)
            {
                if (!string.IsNullOrEmpty(coproduct.U_ItemCode))
                {
                    using (var costingRecordset = GetCoproductCostingDb(coproduct.U_ItemCode, coproduct.U_Revision, costCategory, coproduct.U_WhsCode))
                    {
                        // The casts unbox each field value, so the recordset must return these
                        // columns as doubles or an InvalidCastException is raised.
                        double matCost = (double)costingRecordset.Fields.Item("U_ItemCost").Value;
                        double fixOhdCost = (double)costingRecordset.Fields.Item("U_FixOH").Value;
                        double varOhdCost = (double)costingRecordset.Fields.Item("U_VarOH").Value;
                        string itemName = GetItemName(coproduct.U_ItemCode);
                        string itemUom = GetItemUnitOfMeasure(coproduct.U_ItemCode);

                        // Costs are per unit, so each is scaled by U_Result before being added; a
                        // zero U_Result contributes nothing.
                        totalMaterialCost += matCost * coproduct.U_Result;
                        totalFixOhdCost += fixOhdCost * coproduct.U_Result;
                        totalVarOhdCost += varOhdCost * coproduct.U_Result;
                    }
                }
            }

            totalRowCost = totalMaterialCost + totalFixOhdCost + totalVarOhdCost;

            // The label is "+ " followed by the node type name. ConvertToNegative makes every
            // total negative or zero whatever the sign of the sum, so a negative sum keeps its
            // magnitude and stays negative.
            nodeElement = CreateRecordElement("", "+ " + nodeType.ToString(), "", "", nodeType.ToString(), "", "", "", "", FormatStringNumeric(ConvertToNegative(totalMaterialCost), AccuracyType.TotalsAccuracy), FormatStringNumeric(ConvertToNegative(totalFixOhdCost), AccuracyType.TotalsAccuracy), FormatStringNumeric(ConvertToNegative(totalVarOhdCost), AccuracyType.TotalsAccuracy), FormatStringNumeric(ConvertToNegative(totalRowCost), AccuracyType.TotalsAccuracy), "");
            rowElement.Add(nodeElement);
        }

        /// <summary>
        /// Unlike the group method, which adds a child, this inserts one sibling element per
        /// coproduct right after rowElement.
        /// </summary>
        public static void AddCoproducts(XElement rowElement, ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial sourceUdo, string costCategory)
        {
            // Walking the list backwards preserves the original order: each element goes directly
            // after rowElement, so for A, B, C the inserts C, then B, then A leave row, A, B, C.
            foreach (var coproduct in sourceUdo.CoProducts.Reverse())
            {
                if (!string.IsNullOrEmpty(coproduct.U_ItemCode))
                {

                    using (var costingRecordset = GetCoproductCostingDb(coproduct.U_ItemCode, coproduct.U_Revision, costCategory, coproduct.U_WhsCode))
                    {
                        double matCost = (double)costingRecordset.Fields.Item("U_ItemCost").Value;
                        double fixOhdCost = (double)costingRecordset.Fields.Item("U_FixOH").Value;
                        double varOhdCost = (double)costingRecordset.Fields.Item("U_VarOH").Value;
                        string itemName = GetItemName(coproduct.U_ItemCode);
                        string itemUom = GetItemUnitOfMeasure(coproduct.U_ItemCode);
                        string whsCode = coproduct.U_WhsCode;

                        // Item rows negate with * -1 rather than ConvertToNegative, so a negative
                        // cost or quantity shows as positive here while the group total stays
                        // negative. Example: item cost 2.5 and U_Result 4 give a unit price of
                        // -2.5 and a material total of -10. The row total sums the three costs,
                        // each times U_Result, then negates.
                        XElement itemElement = CreateRecordElement(NodeType.Coproducts.ToString(), coproduct.U_ItemCode, itemName, whsCode, NodeType.Coproduct.ToString(), coproduct.U_Revision, FormatStringNumeric(coproduct.U_Result, AccuracyType.QuantitiesAccuracy), itemUom, FormatStringNumeric(matCost * -1, AccuracyType.PriceAccuracy), FormatStringNumeric(matCost * coproduct.U_Result * -1, AccuracyType.TotalsAccuracy), FormatStringNumeric(fixOhdCost * coproduct.U_Result * -1, AccuracyType.TotalsAccuracy), FormatStringNumeric(varOhdCost * coproduct.U_Result * -1, AccuracyType.TotalsAccuracy), FormatStringNumeric((((matCost * coproduct.U_Result) + (fixOhdCost * coproduct.U_Result) + (varOhdCost * coproduct.U_Result)) * -1), AccuracyType.TotalsAccuracy), string.Empty);
                        
                        // AddAfterSelf needs rowElement to have a parent; on a parentless element
                        // it throws InvalidOperationException.
                        rowElement.AddAfterSelf(itemElement);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same totalling as AddCoproductsGroups to the Scraps collection, using the
        /// scrap costing query.
        /// </summary>
        private static void AddScrapsGroups(XElement rowElement, NodeType nodeType, ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial sourceUdo, string costCategory)
        {
            double totalMaterialCost = 0, totalFixOhdCost = 0, totalVarOhdCost = 0, totalRowCost = 0;
            XElement nodeElement;
            foreach (var scrap in sourceUdo.Scraps)
            {
                if (!string.IsNullOrEmpty(scrap.U_ItemCode))
                {
                    using (var costingRecordset = GetScrapCostingDb(scrap.U_ItemCode, scrap.U_Revision, costCategory, scrap.U_WhsCode))
                    {
                        double matCost = (double)costingRecordset.Fields.Item("U_ItemCost").Value;
                        double fixOhdCost = (double)costingRecordset.Fields.Item("U_FixOH").Value;
                        double varOhdCost = (double)costingRecordset.Fields.Item("U_VarOH").Value;
                        string itemName = GetItemName(scrap.U_ItemCode);
                        string itemUom = GetItemUnitOfMeasure(scrap.U_ItemCode);

                        totalMaterialCost += matCost * scrap.U_Result;
                        totalFixOhdCost += fixOhdCost * scrap.U_Result;
                        totalVarOhdCost += varOhdCost * scrap.U_Result;

                    }
                }
            }

            totalRowCost = totalMaterialCost + totalFixOhdCost + totalVarOhdCost;

            nodeElement = CreateRecordElement("", "+ " + nodeType.ToString(), "", "", nodeType.ToString(), "", "", "", "", FormatStringNumeric(ConvertToNegative(totalMaterialCost), AccuracyType.TotalsAccuracy), FormatStringNumeric(ConvertToNegative(totalFixOhdCost), AccuracyType.TotalsAccuracy), FormatStringNumeric(ConvertToNegative(totalVarOhdCost), AccuracyType.TotalsAccuracy), FormatStringNumeric(ConvertToNegative(totalRowCost), AccuracyType.TotalsAccuracy), "");
            rowElement.Add(nodeElement);
        }

        /// <summary>
        /// The scrap counterpart of AddCoproducts: one sibling per scrap line with an item code,
        /// inserted directly after rowElement.
        /// </summary>
        public static void AddScraps(XElement rowElement, ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial sourceUdo, string costCategory)
        {
            // Reversed for the same reason as the coproducts: repeated inserts right after the row
            // would otherwise invert the list.
            foreach (var scrap in sourceUdo.Scraps.Reverse())
            {
                if (!string.IsNullOrEmpty(scrap.U_ItemCode))
                {
                    using (var costingRecordset = GetScrapCostingDb(scrap.U_ItemCode, scrap.U_Revision, costCategory, scrap.U_WhsCode))
                    {
                        double matCost = (double)costingRecordset.Fields.Item("U_ItemCost").Value;
                        double fixOhdCost = (double)costingRecordset.Fields.Item("U_FixOH").Value;
                        double varOhdCost = (double)costingRecordset.Fields.Item("U_VarOH").Value;

                        string itemName = GetItemName(scrap.U_ItemCode);
                        string itemUom = GetItemUnitOfMeasure(scrap.U_ItemCode);
                        string whsCode = scrap.U_WhsCode;

                        // Column layout and signs match the coproduct item rows, with the Scraps
                        // and Scrap node type names.
                        XElement itemElement = CreateRecordElement(NodeType.Scraps.ToString(), scrap.U_ItemCode, itemName, whsCode, NodeType.Scrap.ToString(), scrap.U_Revision, FormatStringNumeric(scrap.U_Result, AccuracyType.QuantitiesAccuracy), itemUom, FormatStringNumeric(matCost * -1, AccuracyType.PriceAccuracy), FormatStringNumeric(matCost * scrap.U_Result * -1, AccuracyType.TotalsAccuracy), FormatStringNumeric(fixOhdCost * scrap.U_Result * -1, AccuracyType.TotalsAccuracy), FormatStringNumeric(varOhdCost * scrap.U_Result * -1, AccuracyType.TotalsAccuracy), FormatStringNumeric((((matCost * scrap.U_Result) + (fixOhdCost * scrap.U_Result) + (varOhdCost * scrap.U_Result)) * -1), AccuracyType.TotalsAccuracy), string.Empty);

                        rowElement.AddAfterSelf(itemElement);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a header child for each routing flagged as roll-up default. No cost amounts are
        /// computed for routings, so every cost column is an empty string.
        /// </summary>
        private static void AddRouting(XElement rowElement, ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial sourceUdo)
        {
            foreach (var routing in sourceUdo.Routings)
            {
                //Adding Headers for Routing with "Default" cost marker
                if (RoutingWithDefaultCost(routing))
                {
                    // The name is fetched before the empty-code check, so a flagged routing
                    // without a code still performs the lookup but produces no row.
                    string rtgName = GetRoutingName(routing.U_RtgCode);

                    if (!string.IsNullOrEmpty(routing.U_RtgCode))
                    {
                        XElement headerRow = CreateRecordElement("", "+ " + routing.U_RtgCode, rtgName, "", NodeType.Routing.ToString(), "", "", "", "", "", "", "", "", "");

                        rowElement.Add(headerRow);
                    }
                }
            }
        }

        /// <summary>
        /// The comparison is case-insensitive, so "y" and "Y" both count and any other value,
        /// including empty, is false. Because Equals is called on the flag itself, a null flag
        /// throws NullReferenceException.
        /// </summary>
        private static bool RoutingWithDefaultCost(ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterialRoutings routing)
        {
            return routing.U_IsRollUpDefault.Equals("Y", System.StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Makes the same ItemUtils revision check as SemiFinal.
        /// </summary>
        private static bool IsSemiFinal(ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterialItems item)
        {
            return ProcessForce.API.Tools.ItemUtils.CheckRevisionUsability("", item.U_ItemCode, item.U_Revision);
        }

        /// <summary>
        /// Takes the absolute value as a decimal and negates it, so 12.5 and -12.5 both give -12.5.
        /// Convert.ToDecimal throws OverflowException for NaN, infinities or magnitudes beyond the
        /// decimal range.
        /// </summary>
        private static decimal ConvertToNegative(double value)
        {
            return -System.Math.Abs(System.Convert.ToDecimal(value));
        }

        /// <summary>
        /// Revision is this method's second parameter but is passed last to GetFinalProductCost,
        /// after costCategory and whsCode.
        /// </summary>
        private static Core.DI.Database.CTRecordset GetFinalProductCosting(string itemCode, string revision, string costCategory, string whsCode)
        {
            return new ProcessForce.API.Queries.CostedBillOfMaterials.CostedBillOfMaterialsQueries().GetFinalProductCost("", itemCode, costCategory, whsCode, revision);
        }
    }
}
