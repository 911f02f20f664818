/*
 * Builds an in-memory costed tree for one bill of materials in one cost category and answers the
 * lookups the costing screen needs. Initialize reads whether item costs are kept per warehouse,
 * then Extract walks the bill recursively through its components, co-products, scrap and routings,
 * costing each row per unit of the final good. After that, SetTotalValues scales every row by the
 * final good's batch size. The Use options must be set before Initialize, because Extract reads
 * them, and each call replaces Data. All queries go through Rows, and Text and Number turn the
 * field values into strings and doubles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.Costing;
using ItemDetails = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails;

namespace CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data
{
    /// <summary>
    /// Extracts the costed tree of a bill of materials in a cost category: the bill (@DORBEFEN_OBOM), its
    /// components (BOM1; one with a bill of its own for its revision is a semi good, extracted in turn), co-products
    /// (BOM3), scrap (BOM4) and routings (BOM11) with their operations (BOM12) and resources (BOM16, rates of the
    /// resource costing RCT1). Every row's costs are per unit of the final good:
    /// - a raw material: its unit cost (the item costing's used rolled cost line of the warehouse, else its costing
    ///   line, as the roll-up takes it; with real raw material costs in a dynamic calculation, the item's average
    ///   price as material) times its quantity, as this level;
    /// - a bill: this level the resources of its costed routing (the one chosen for the final good, else its roll-up
    ///   default), lower level its components' totals, adjustment its co-products' and scrap's own costs when the
    ///   dynamic calculation uses them (the roll-up's adjustment is none);
    /// - dynamic calculations cost the resources for the bill's batch size (the final good's for all bills with
    ///   "use final good batch size") over the yield; static ones for a batch of the bill's quantity.
    /// A row's total value is its total cost in a batch of the final good.
    /// </summary>
    public class CostedBillOfMaterialsDataManager
    {
        private readonly string token;
        /// <summary>
        /// Whether item costs are kept per warehouse; it is reread at each Initialize and decides
        /// which queries GetUnitCost uses.
        /// </summary>
        private bool perWarehouse;

        public CostedBillOfMaterialsDataManager(string token, string billOfMaterialsCode, string costCategoryCode)
        {
            this.token = token;
            BillOfMaterialsCode = billOfMaterialsCode;
            CostCategoryCode = costCategoryCode;
        }

        public string BillOfMaterialsCode { get; private set; }
        public string CostCategoryCode { get; private set; }
        public BillOfMaterials Data { get; private set; }
        public bool IsExtracted { get; private set; }
        /// <summary>
        /// These options are read only during extraction, so a change has no effect until
        /// Initialize runs again.
        /// </summary>
        public bool UseRealRawMaterialsCosts { get; set; }
        public bool UseFinalGoodBatchSize { get; set; }
        public bool UseOwnCoproductsCosts { get; set; }
        public bool UseOwnScrapCosts { get; set; }
        public bool UseDynamicCalculations { get; set; }

        /// <summary>Extracts the tree, costed on the routing given (switchRouting) or on the bills' roll-up default routings, for the batch size given (changeBatchSize) or the bill's.</summary>
        public void Initialize(bool switchRouting, string routingCode, bool changeBatchSize = false, double batchSize = 1)
        {
            perWarehouse = CostingTools.GetIsItemCostManagedPerWarehouse(token);
            // The root gets quantity 1 and multiplier 1, so every cost below it is per one unit of
            // the final good. A null routing means each bill's roll-up default, a batch size of 0
            // lets Extract take the bill's own, and the new set records the bill codes on the
            // branch being walked.
            Data = Extract(BillOfMaterialsCode, 1, 1, switchRouting ? routingCode : null, changeBatchSize ? batchSize : 0, 0, new HashSet<string>());
            // Data is null when the bill code has no header row.
            IsExtracted = Data != null;
            if (IsExtracted)
            {
                // Total values use the root's batch size, which is the forced one when
                // changeBatchSize was set.
                SetTotalValues(Data, Data.BatchSize);
            }
        }

        public void CollapseAll(BillOfMaterials billOfMaterials)
        {
            // Every row is collapsed first and the root then reopened, so the root's direct lines
            // and routings stay visible.
            SetCollapsed(billOfMaterials, true);
            billOfMaterials.IsCollapsed = false;
        }

        public void ExpandAll(BillOfMaterials billOfMaterials)
        {
            SetCollapsed(billOfMaterials, false);
        }

        /// <summary>
        /// quantity is the row's quantity per unit of its parent bill and multiplier its quantity
        /// per unit of the final good. finalGoodBatchSize is a batch size forced on this bill
        /// (passed only at the root), and rootBatchSize is the final good's batch size, which is 0
        /// at the root.
        /// </summary>
        private BillOfMaterials Extract(string code, double quantity, double multiplier, string routingCode, double finalGoodBatchSize, double rootBatchSize, HashSet<string> path)
        {
            List<object[]> header = Rows(token, "SELECT T0.\"Code\", T0.\"U_ItemCode\", T0.\"U_Revision\", T0.\"U_Quantity\", T0.\"U_BatchSize\", T0.\"U_Yield\", T0.\"U_WhsCode\", T1.\"ItemName\" " +
                "FROM \"@DORBEFEN_OBOM\" T0 LEFT JOIN \"OITM\" T1 ON T1.\"ItemCode\" = T0.\"U_ItemCode\" WHERE T0.\"Code\" = @p0", code);
            // A missing header, or a code already on the branch (a bill that contains itself
            // directly or further down), returns null; the caller then keeps that component as a
            // raw material, so a cycle ends instead of recursing.
            if (header.Count == 0 || !path.Add(code))
            {
                return null;
            }
            // A quantity of 0, or a missing one, is taken as 1 so line quantities can be divided
            // by it.
            double bomQuantity = Number(header[0][3]) > 0 ? Number(header[0][3]) : 1;
            var bom = new BillOfMaterials
            {
                Code = code,
                ItemCode = Text(header[0][1]),
                RevisionCode = Text(header[0][2]),
                Yield = Number(header[0][5]),
                WarehouseCode = Text(header[0][6]),
                ItemName = Text(header[0][7]),
                Quantity = quantity,
            };
            // The batch size is chosen in this order: the forced value; the final good's, for a
            // sub bill with UseFinalGoodBatchSize; the bill's own batch size; and otherwise its
            // quantity. For example, with a root batch of 200 and a semi good of batch 50, the
            // semi good gets 200 with the option and 50 without it.
            bom.BatchSize = finalGoodBatchSize > 0 ? finalGoodBatchSize
                : rootBatchSize > 0 && UseFinalGoodBatchSize ? rootBatchSize
                : Number(header[0][4]) > 0 ? Number(header[0][4]) : bomQuantity;
            // The root hands down its own batch size, and deeper bills pass on the one they
            // received, so every sub bill sees the final good's.
            double childRootBatchSize = rootBatchSize > 0 ? rootBatchSize : bom.BatchSize;

            foreach (object[] line in Rows(token, "SELECT \"U_ItemCode\", \"U_Revision\", \"U_Result\", \"U_WhsCode\" FROM \"@DORBEFEN_BOM1\" WHERE \"Code\" = @p0 ORDER BY \"LineId\"", code))
            {
                string itemCode = Text(line[0]);
                if (string.IsNullOrEmpty(itemCode))
                {
                    continue;
                }
                // A line with no revision uses the item's default revision, and that revision also
                // decides which bill, if any, the component has.
                string revision = string.IsNullOrEmpty(Text(line[1])) ? ItemDetails.GetDefaultRevision(token, itemCode).Code : Text(line[1]);
                // This is the quantity per unit of this bill; for example, a result of 25 on a
                // bill of quantity 10 gives 2.5.
                double lineQuantity = Number(line[2]) / bomQuantity;
                string subCode = GetSelectedBillOfMaterialsCode(token, itemCode, revision);
                // A semi good recurses with the multiplier times the line quantity, so its rows
                // are per unit of the final good: 2.5 per final good, then 0.4 per semi good,
                // gives multiplier 1.0 for its components. Sub bills get no routing and no forced
                // batch size.
                BillOfMaterials sub = string.IsNullOrEmpty(subCode) ? null : Extract(subCode, lineQuantity, multiplier * lineQuantity, null, 0, childRootBatchSize, path);
                BaseData component = sub ?? NewLine(new RawMaterial(), itemCode, revision, Text(line[3]), lineQuantity);
                if (sub == null)
                {
                    // Average prices apply only to dynamic calculations with the real raw material
                    // costs option on; otherwise the item costing's values are used.
                    double[] unit = GetUnitCost(itemCode, revision, Text(line[3]), UseDynamicCalculations && UseRealRawMaterialsCosts);
                    // The cost is unit cost times quantity per final good unit; for example, a
                    // unit material cost of 4, a line quantity of 2.5 and a multiplier of 1 give
                    // 10.
                    component.Costing.AtlMaterial = unit[0] * lineQuantity * multiplier;
                    component.Costing.AtlResources = unit[1] * lineQuantity * multiplier;
                    component.Costing.AtlFixedOverHead = unit[2] * lineQuantity * multiplier;
                    component.Costing.AtlVariableOverHead = unit[3] * lineQuantity * multiplier;
                }
                component.ParentGuid = bom.Guid;
                bom.RawMaterials.Add(component);
                // Lower level adds each component's total (for a semi good, its own this level
                // plus lower level less adjustment), so costs roll up the tree as the recursion
                // returns.
                bom.Costing.LlMaterial += component.Costing.TcMaterial;
                bom.Costing.LlResources += component.Costing.TcResources;
                bom.Costing.LlFixedOverHead += component.Costing.TcFixedOverHead;
                bom.Costing.LlVariableOverHead += component.Costing.TcVariableOverHead;
            }
            // Co-products and scrap are listed whatever the options, but they reduce the bill's
            // cost only in dynamic calculations with their option set.
            AddAdjustments(bom, bom.Coproducts, "@DORBEFEN_BOM3", () => new Coproduct(), UseOwnCoproductsCosts, bomQuantity, multiplier);
            AddAdjustments(bom, bom.Scrap, "@DORBEFEN_BOM4", () => new Scrap(), UseOwnScrapCosts, bomQuantity, multiplier);

            foreach (object[] row in Rows(token, "SELECT T0.\"U_RtgCode\", T0.\"U_IsRollUpDefault\", T1.\"U_RtgName\" FROM \"@DORBEFEN_BOM11\" T0 " +
                "LEFT JOIN \"@DORBEFEN_ORTG\" T1 ON T1.\"U_RtgCode\" = T0.\"U_RtgCode\" WHERE T0.\"Code\" = @p0 ORDER BY T0.\"LineId\"", code))
            {
                var routing = new Routing { RoutingCode = Text(row[0]), IsRollUpDefault = Text(row[1]) == "Y", RoutingName = Text(row[2]), ParentGuid = bom.Guid };
                AddOperations(code, routing, bomQuantity, multiplier);
                bom.Routings.Add(routing);
            }
            // Only the root receives a routing code. If that code names none of the bill's
            // routings, or a bill has no roll-up default, no routing is costed and this level's
            // resources and overheads stay 0.
            Routing costed = bom.Routings.FirstOrDefault(r => routingCode != null ? r.RoutingCode == routingCode : r.IsRollUpDefault);
            if (costed != null)
            {
                // Dynamic costing passes the batch size, yield and multiplier to the routing and
                // scales the result by the multiplier. Static costing takes the routing's own
                // figures, whose resources carry the bill's quantity as StaticBatchSize.
                bom.Costing.AtlResources = UseDynamicCalculations ? costed.GetAtlResourceCosts(bom.BatchSize, bom.Yield, multiplier, true) * multiplier : costed.GetStaticAtlResourceCosts();
                bom.Costing.AtlFixedOverHead = UseDynamicCalculations ? costed.GetAtlFixedOverHeadCosts(bom.BatchSize, bom.Yield, multiplier, true) * multiplier : costed.GetStaticAtlFixedOverHeadCosts();
                bom.Costing.AtlVariableOverHead = UseDynamicCalculations ? costed.GetAtlVariableOverHeadCosts(bom.BatchSize, bom.Yield, multiplier, true) * multiplier : costed.GetStaticAtlVariableOverHeadCosts();
            }
            // Removing the code on return lets the same semi good appear again on another branch;
            // only repeats within one branch are cut.
            path.Remove(code);
            return bom;
        }

        /// <summary>
        /// The revision is used as stored here, without the default revision lookup that components
        /// get.
        /// </summary>
        private void AddAdjustments(BillOfMaterials bom, List<BaseData> lines, string table, Func<BaseData> create, bool ownCosts, double bomQuantity, double multiplier)
        {
            foreach (object[] line in Rows(token, "SELECT \"U_ItemCode\", \"U_Revision\", \"U_Result\", \"U_WhsCode\" FROM \"" + table + "\" WHERE \"Code\" = @p0 ORDER BY \"LineId\"", bom.Code))
            {
                string itemCode = Text(line[0]);
                if (string.IsNullOrEmpty(itemCode))
                {
                    continue;
                }
                double lineQuantity = Number(line[2]) / bomQuantity;
                BaseData data = NewLine(create(), itemCode, Text(line[1]), Text(line[3]), lineQuantity);
                data.ParentGuid = bom.Guid;
                // Adjustment costs add to the bill's CA values, which its totals subtract; their
                // unit costs come from item costing and not from average prices.
                if (UseDynamicCalculations && ownCosts)
                {
                    double[] unit = GetUnitCost(itemCode, Text(line[1]), Text(line[3]), false);
                    data.Costing.CaMaterial = unit[0] * lineQuantity * multiplier;
                    data.Costing.CaResources = unit[1] * lineQuantity * multiplier;
                    data.Costing.CaFixedOverHead = unit[2] * lineQuantity * multiplier;
                    data.Costing.CaVariableOverHead = unit[3] * lineQuantity * multiplier;
                    bom.Costing.CaMaterial += data.Costing.CaMaterial;
                    bom.Costing.CaResources += data.Costing.CaResources;
                    bom.Costing.CaFixedOverHead += data.Costing.CaFixedOverHead;
                    bom.Costing.CaVariableOverHead += data.Costing.CaVariableOverHead;
                }
                lines.Add(data);
            }
        }

        /// <summary>
        /// Loads every operation of the routing in sequence order, then line order, each with its
        /// resources, their time values and their rates in this cost category.
        /// </summary>
        private void AddOperations(string code, Routing routing, double bomQuantity, double multiplier)
        {
            foreach (object[] row in Rows(token, "SELECT T0.\"U_RtgOprCode\", T0.\"U_OprCode\", T0.\"U_OprSequence\", T0.\"U_IgnoreYield\", T1.\"U_OprName\" FROM \"@DORBEFEN_BOM12\" T0 " +
                "LEFT JOIN \"@DORBEFEN_OOPR\" T1 ON T1.\"U_OprCode\" = T0.\"U_OprCode\" WHERE T0.\"Code\" = @p0 AND T0.\"U_RtgCode\" = @p1 ORDER BY T0.\"U_OprSequence\", T0.\"LineId\"", code, routing.RoutingCode))
            {
                var operation = new Operation { OperationCode = Text(row[1]), Sequence = (int)Number(row[2]), IgnoreYield = Text(row[3]) == "Y", OperationName = Text(row[4]), ParentGuid = routing.Guid };
                foreach (object[] times in Rows(token, "SELECT T0.\"U_QueueRate\", T0.\"U_QueueTime\", T0.\"U_SetupRate\", T0.\"U_SetupTime\", T0.\"U_RunRate\", T0.\"U_RunTime\", " +
                    "T0.\"U_StockRate\", T0.\"U_StockTime\", T0.\"U_HasCycles\", T0.\"U_CycleCap\", T0.\"U_NrOfResources\", T0.\"U_RscCode\", T1.\"U_RscName\" FROM \"@DORBEFEN_BOM16\" T0 " +
                    "LEFT JOIN \"@DORBEFEN_ORSC\" T1 ON T1.\"U_RscCode\" = T0.\"U_RscCode\" WHERE T0.\"Code\" = @p0 AND T0.\"U_RtgCode\" = @p1 AND T0.\"U_RtgOprCode\" = @p2 ORDER BY T0.\"LineId\"",
                    code, routing.RoutingCode, row[0]))
                {
                    // Times keeps the first eleven selected columns in query order (the rates and
                    // times, the cycle fields and the number of resources) for the routing's cost
                    // methods.
                    var resource = new Resource
                    {
                        ResourceCode = Text(times[11]),
                        ResourceName = Text(times[12]),
                        Times = times.Take(11).ToArray(),
                        StaticBatchSize = bomQuantity,
                        Multiplier = multiplier,
                        ParentGuid = operation.Guid,
                    };
                    // Each rate row's cost type picks one of four slots, in the order the types
                    // are listed. Unknown types are skipped, a later row of the same type
                    // overwrites an earlier one, and a resource with no costing in the category
                    // keeps its default rates.
                    foreach (object[] rate in Rows(token, "SELECT T1.\"U_CostType\", T1.\"U_HourRate\", T1.\"U_FixOH\", T1.\"U_VarOH\" FROM \"@DORBEFEN_ORCT\" T0 " +
                        "INNER JOIN \"@DORBEFEN_RCT1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T0.\"U_RscCode\" = @p0 AND T0.\"U_CostCategoryCode\" = @p1", resource.ResourceCode, CostCategoryCode))
                    {
                        int type = Array.IndexOf(new[] { "QT", "ST", "RT", "TT" }, Text(rate[0]));
                        if (type >= 0)
                        {
                            resource.Costing.HourRates[type] = Number(rate[1]);
                            resource.Costing.FixedOverHeads[type] = Number(rate[2]);
                            resource.Costing.VariableOverHeads[type] = Number(rate[3]);
                        }
                    }
                    operation.Resources.Add(resource);
                }
                routing.Operations.Add(operation);
            }
        }

        private BaseData NewLine(BaseData data, string itemCode, string revision, string warehouse, double quantity)
        {
            data.ItemCode = itemCode;
            // The item name is looked up separately for every line.
            data.ItemName = Text(QueryManager.ExecuteSimpleQuery<object>(token, "OITM", "ItemName", "ItemCode", itemCode));
            data.RevisionCode = revision;
            data.WarehouseCode = warehouse;
            data.Quantity = quantity;
            return data;
        }

        /// <summary>The item's unit cost (material, resources, fixed, variable overhead) as the roll-up takes it, or its average price as material.</summary>
        private double[] GetUnitCost(string itemCode, string revision, string warehouse, bool realCosts)
        {
            // The four slots are material, resources, fixed overhead and variable overhead; all
            // stay 0 when nothing is found.
            var unit = new double[4];
            if (realCosts)
            {
                // The average price is taken per warehouse when costs are kept per warehouse, and
                // from the item otherwise; it fills only the material slot.
                List<object[]> price = perWarehouse
                    ? Rows(token, "SELECT \"AvgPrice\" FROM \"OITW\" WHERE \"ItemCode\" = @p0 AND \"WhsCode\" = @p1", itemCode, warehouse)
                    : Rows(token, "SELECT \"AvgPrice\" FROM \"OITM\" WHERE \"ItemCode\" = @p0", itemCode);
                unit[0] = price.Count > 0 ? Number(price[0][0]) : 0;
                return unit;
            }
            // Item costing is keyed by item, revision and cost category; a missing revision is
            // matched as an empty one.
            List<object[]> costing = Rows(token, "SELECT \"Code\" FROM \"@DORBEFEN_OITC\" WHERE \"U_ItemCode\" = @p0 AND \"U_RevCode\" = @p1 AND \"U_CostCategoryCode\" = @p2", itemCode, revision ?? string.Empty, CostCategoryCode);
            if (costing.Count == 0)
            {
                return unit;
            }
            // With costs kept per warehouse, the @p2 test is false, so the line must match the
            // warehouse; otherwise every used line qualifies and the first one returned is taken.
            List<object[]> line = Rows(token, "SELECT \"U_TCMaterial\", \"U_TCResources\", \"U_TCFixOH\", \"U_TCVarOH\" FROM \"@DORBEFEN_ITC5\" WHERE \"Code\" = @p0 AND \"U_Use\" = 'Y' AND (@p2 = 'N' OR COALESCE(\"U_WhsCode\", '') = @p1)", costing[0][0], warehouse ?? string.Empty, perWarehouse ? "Y" : "N");
            if (line.Count == 0)
            {
                // The fallback is the costing line, which has no resource cost; the literal 0
                // keeps the four-slot layout.
                line = Rows(token, "SELECT \"U_ItemCost\", 0, \"U_FixOHSubTotal\", \"U_VarOHSubTotal\" FROM \"@DORBEFEN_ITC1\" WHERE \"Code\" = @p0 AND (@p2 = 'N' OR COALESCE(\"U_WhsCode\", '') = @p1)", costing[0][0], warehouse ?? string.Empty, perWarehouse ? "Y" : "N");
            }
            for (int i = 0; line.Count > 0 && i < 4; i++)
            {
                unit[i] = Number(line[0][i]);
            }
            return unit;
        }

        /// <summary>
        /// Rows hold per-unit costs of the final good, so each is multiplied by the final good's
        /// batch size; for example, a total of 3.5 per unit and a batch of 200 give 700. Sub bills
        /// receive the same batch size, and routings get no total value.
        /// </summary>
        private static void SetTotalValues(BillOfMaterials bom, double batchSize)
        {
            bom.TotalValue = bom.Costing.TcTotal * batchSize;
            foreach (BaseData line in bom.RawMaterials.Concat(bom.Coproducts).Concat(bom.Scrap))
            {
                if (line is BillOfMaterials sub)
                {
                    SetTotalValues(sub, batchSize);
                }
                else
                {
                    line.TotalValue = line.Costing.TcTotal * batchSize;
                }
            }
        }

        /// <summary>
        /// Recurses only into semi goods among the components, since co-products and scrap are
        /// never created as bills.
        /// </summary>
        private static void SetCollapsed(BillOfMaterials bom, bool collapsed)
        {
            bom.IsCollapsed = collapsed;
            foreach (Routing routing in bom.Routings)
            {
                routing.IsCollapsed = collapsed;
                foreach (Operation operation in routing.Operations)
                {
                    operation.IsCollapsed = collapsed;
                    operation.Resources.ForEach(resource => resource.IsCollapsed = collapsed);
                }
            }
            foreach (BillOfMaterials sub in bom.RawMaterials.OfType<BillOfMaterials>())
            {
                SetCollapsed(sub, collapsed);
            }
        }

        /// <summary>The number of level columns the tree needs: the final good is level 1, a bill's lines and routings one below it, operations two, resources three.</summary>
        public static int CalculateDepthLevel(BillOfMaterials billOfMaterials)
        {
            return Depth(billOfMaterials, 1);
        }

        /// <summary>
        /// For example, a final good whose routing has an operation with a resource gives 4, and a
        /// semi good under it with the same structure makes it 5.
        /// </summary>
        private static int Depth(BillOfMaterials bom, int level)
        {
            int depth = level;
            if (bom.RawMaterials.Count + bom.Coproducts.Count + bom.Scrap.Count + bom.Routings.Count > 0)
            {
                depth = level + 1;
            }
            foreach (Routing routing in bom.Routings.Where(r => r.Operations.Count > 0))
            {
                depth = Math.Max(depth, routing.Operations.Any(o => o.Resources.Count > 0) ? level + 3 : level + 2);
            }
            foreach (BillOfMaterials sub in bom.RawMaterials.OfType<BillOfMaterials>())
            {
                depth = Math.Max(depth, Depth(sub, level + 1));
            }
            return depth;
        }

        /// <summary>The bill of materials of the item's revision (its Code); empty when it has none.</summary>
        public static string GetSelectedBillOfMaterialsCode(string token, string itemCode, string revisionCode)
        {
            // When several bills exist for one item and revision, the lowest Code is taken.
            List<object[]> rows = Rows(token, "SELECT \"Code\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = @p0 AND \"U_Revision\" = @p1 ORDER BY \"Code\"", itemCode ?? string.Empty, revisionCode ?? string.Empty);
            return rows.Count == 0 ? string.Empty : Text(rows[0][0]);
        }

        /// <summary>The key of the item's item details; empty when it has none.</summary>
        public static string GetItemDetailsCode(string token, string itemCode)
        {
            return ItemDetails.GetItemDetailCode(token, itemCode) ?? string.Empty;
        }

        /// <summary>The item's revisions: code to description.</summary>
        public static Dictionary<string, string> GetRevisions(string token, string itemCode)
        {
            return ItemDetails.GetListOfRevisonsForItem(token, itemCode);
        }

        /// <summary>The cost categories: code to name.</summary>
        public static Dictionary<string, string> GetCostCategories()
        {
            // Grouping by code keeps the first name of a repeated code, so ToDictionary does not
            // throw on duplicates.
            return Rows(string.Empty, "SELECT \"U_CostCode\", \"U_CostName\" FROM \"@DORBEFEN_OCCT\" ORDER BY \"U_CostCode\"")
                .GroupBy(row => Text(row[0])).ToDictionary(group => group.Key, group => Text(group.First()[1]));
        }

        /// <summary>The warehouses of the item: code to name.</summary>
        public static Dictionary<string, string> GetWarehouses(string token, string itemCode)
        {
            return Rows(token, "SELECT T0.\"WhsCode\", T1.\"WhsName\" FROM \"OITW\" T0 INNER JOIN \"OWHS\" T1 ON T1.\"WhsCode\" = T0.\"WhsCode\" WHERE T0.\"ItemCode\" = @p0 ORDER BY T0.\"WhsCode\"", itemCode)
                .GroupBy(row => Text(row[0])).ToDictionary(group => group.Key, group => Text(group.First()[1]));
        }

        /// <summary>The bill's routings: code to name.</summary>
        public static Dictionary<string, string> GetRoutings(string token, string billOfMaterialsCode)
        {
            return Rows(token, "SELECT T0.\"U_RtgCode\", T1.\"U_RtgName\" FROM \"@DORBEFEN_BOM11\" T0 LEFT JOIN \"@DORBEFEN_ORTG\" T1 ON T1.\"U_RtgCode\" = T0.\"U_RtgCode\" WHERE T0.\"Code\" = @p0 ORDER BY T0.\"LineId\"", billOfMaterialsCode)
                .GroupBy(row => Text(row[0])).ToDictionary(group => group.Key, group => Text(group.First()[1]));
        }

        /// <summary>The bill's roll-up default routing; empty when it has none.</summary>
        public static string GetDefaultRouting(string token, string billOfMaterialsCode)
        {
            // When several routings are marked as default, the first by line order wins.
            List<object[]> rows = Rows(token, "SELECT \"U_RtgCode\" FROM \"@DORBEFEN_BOM11\" WHERE \"Code\" = @p0 AND \"U_IsRollUpDefault\" = 'Y' ORDER BY \"LineId\"", billOfMaterialsCode);
            return rows.Count == 0 ? string.Empty : Text(rows[0][0]);
        }

        private static List<object[]> Rows(string token, string sql, params object[] values)
        {
            var rows = new List<object[]>();
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery(sql, values);
                // Records are read in order, with MoveNext after each one; every field is copied,
                // so callers index the columns as they appear in the SELECT.
                for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                {
                    var row = new object[rs.Fields.Count];
                    for (int j = 0; j < row.Length; j++)
                    {
                        row[j] = rs.Fields.Item(j).Value;
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        private static string Text(object value)
        {
            // A null value gives an empty string.
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        private static double Number(object value)
        {
            // Null or unparsable values give 0, so missing quantities, rates and costs count as
            // zero; the invariant culture matches the formatting that Text uses.
            return double.TryParse(Text(value), NumberStyles.Any, CultureInfo.InvariantCulture, out double number) ? number : 0;
        }
    }
}
