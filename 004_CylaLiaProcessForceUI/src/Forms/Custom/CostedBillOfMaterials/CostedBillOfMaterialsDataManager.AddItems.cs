/*
 * Inserts one costed XML record for each bill-of-materials line that has an item code, placing
 * them directly after a given row element. Each line's unit costs come from one of two costing
 * lookups, chosen by whether the line is semi-finished. The line's result quantity multiplies
 * those unit costs to give per-category totals and an overall total, all formatted before the
 * record is added.
 */
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Tools;
using System;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsDataManager
    {
        public static void AddItems(XElement rowElement, IBillOfMaterial sourceUdo, string costCategory)
        {
            // Items are walked backwards because each record is inserted immediately after
            // rowElement, pushing earlier insertions down. For source items A, B, C the order of
            // insertion is C, B, A, leaving row, A, B, C.
            foreach (IBillOfMaterialItems item in sourceUdo.Items.Reverse())
            {
                // Lines with no item code produce no record at all.
                if (!string.IsNullOrEmpty(item.U_ItemCode))
                {
                    string itemName = GetItemName(item.U_ItemCode);
                    string itemUnitOfMeasure = GetItemUnitOfMeasure(item.U_ItemCode);
                    string whsCode = item.U_WhsCode;
                    XElement child;
                    if (IsSemiFinal(item))
                    {
                        // The costing record is disposed by the using block once its three values
                        // are read.
                        using (var rsCostingDb = GetSemiGoodCostingDb(item.U_ItemCode, costCategory, item.U_WhsCode, item.U_Revision))
                        {
                            var Result = item.U_Result;
                            // Semi-finished lines take their unit costs from the U_TC fields of
                            // the semi-good costing record.
                            var MaterialCosts = ItemUtils.GetDoublePrcesision(rsCostingDb.Fields.Item("U_TCTotal").Value);
                            var FixOHCosts = ItemUtils.GetDoublePrcesision(rsCostingDb.Fields.Item("U_TCFixOH").Value);
                            var VarOHCosts = ItemUtils.GetDoublePrcesision(rsCostingDb.Fields.Item("U_TCVarOH").Value);
                            // Each cost category gets a unit price and a line total of price times
                            // Result. For example, material 2, fixed overhead 0.5, variable
                            // overhead 0.5 and Result 3 give totals 6, 1.5 and 1.5, with an
                            // overall total of 9.
                            child = CreateRecordElement(NodeType.RawMaterials.ToString(), item.U_ItemCode, itemName, whsCode, NodeType.SemiFinished.ToString(), item.U_Revision,
                                FormatStringNumeric(Result, AccuracyType.QuantitiesAccuracy),
                                itemUnitOfMeasure,
                                FormatStringNumeric(MaterialCosts, AccuracyType.PriceAccuracy),
                                FormatStringNumeric(MaterialCosts * Result, AccuracyType.TotalsAccuracy),
                                FormatStringNumeric(FixOHCosts, AccuracyType.PriceAccuracy),
                                FormatStringNumeric(FixOHCosts * Result, AccuracyType.TotalsAccuracy),
                                FormatStringNumeric(VarOHCosts, AccuracyType.PriceAccuracy),
                                FormatStringNumeric(VarOHCosts * Result, AccuracyType.TotalsAccuracy),
                                FormatStringNumeric(MaterialCosts * Result + FixOHCosts * Result + VarOHCosts * Result, AccuracyType.TotalsAccuracy),
                                string.Empty);
                        }
                    }
                    else
                    {
                        using (var itemDb = GetItemCostingDb(item.U_ItemCode, costCategory, item.U_WhsCode, item.U_Revision))
                        {
                            // Other lines read the U_ATL fields from the item costing record
                            // instead. The record layout is the same, but the node type is
                            // RawMaterial rather than SemiFinished.
                            var MaterialCosts = ItemUtils.GetDoublePrcesision(itemDb.Fields.Item("U_ATLMaterial").Value);
                            var FixOHCosts = ItemUtils.GetDoublePrcesision(itemDb.Fields.Item("U_ATLFixOH").Value);
                            var VarOHCosts = ItemUtils.GetDoublePrcesision(itemDb.Fields.Item("U_ATLVarOH").Value);

                            child = CreateRecordElement(NodeType.RawMaterials.ToString(), item.U_ItemCode, itemName, whsCode, NodeType.RawMaterial.ToString(), item.U_Revision,
                                FormatStringNumeric(item.U_Result, AccuracyType.QuantitiesAccuracy),
                                itemUnitOfMeasure,
                                FormatStringNumeric(MaterialCosts, AccuracyType.PriceAccuracy),
                                FormatStringNumeric(MaterialCosts * item.U_Result, AccuracyType.TotalsAccuracy),
                                FormatStringNumeric(FixOHCosts, AccuracyType.PriceAccuracy),
                                FormatStringNumeric(FixOHCosts * item.U_Result, AccuracyType.TotalsAccuracy),
                                FormatStringNumeric(VarOHCosts, AccuracyType.PriceAccuracy),
                                FormatStringNumeric(VarOHCosts * item.U_Result, AccuracyType.TotalsAccuracy),
                                FormatStringNumeric(MaterialCosts * item.U_Result + FixOHCosts * item.U_Result + VarOHCosts * item.U_Result, AccuracyType.TotalsAccuracy),
                                string.Empty);
                        }
                    }

                    // Every non-empty line adds exactly one sibling of rowElement.
                    rowElement.AddAfterSelf(child);
                }
            }
        }
    }
}
