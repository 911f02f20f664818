using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Costing.Data;
using CylaLia.ProcessForce.API.Documents.Costing;

namespace CylaLia.ProcessForce.API.Costing.Performers
{
    /// <summary>
    /// The cost roll-up of one cost category, bottom-up: for each bill of materials (item and revision) rolled,
    /// each rolled cost line (@DORBEFEN_ITC5: warehouse, routing) of its item costing in the category gets
    /// - lower level: the components' unit costs (material, resources, fixed and variable overhead) times their
    ///   line quantity (@DORBEFEN_BOM1 U_Result), over the bill's quantity;
    /// - this level: the bill's resources on that routing (@DORBEFEN_BOM16): each time type's hours (the costed
    ///   bill of materials screen's rule: units FS/FM/FH per batch, SPP/MPP/HPP per piece, PPS/PPM/PPH pieces per
    ///   time, cycles rounded up) at the resource costing's hour rate, fixed and variable overhead of that type
    ///   (@DORBEFEN_RCT1 QT/ST/RT/TT) in the category, for a batch of the bill's quantity and over it;
    /// - co-product adjustment none; total cost their sum.
    /// A component's unit cost is its used rolled cost line's total cost of the warehouse, else its costing line
    /// (cost, fixed and variable overhead subtotal). With the structure overridden, components with a bill of
    /// materials are rolled up first; otherwise their stored costs are taken. With the batch size, the resources
    /// are costed for a batch of the item costing's optimal costing batch size when one is set.
    /// </summary>
    public class RollUpPerformer
    {
        private readonly string token;
        private readonly List<RollingUpBillOfMaterials> items;
        private readonly string costCategory;
        private readonly HashSet<string> rolled = new HashSet<string>();
        private bool perWarehouse, overrideStructure, useBatchSize;
        private List<string> warehouses;

        public RollUpPerformer(string token, List<RollingUpBillOfMaterials> items, List<string> standardItems, string costCategory)
        {
            this.token = token;
            this.items = items ?? new List<RollingUpBillOfMaterials>();
            this.costCategory = costCategory;
        }

        public Result RollUp(List<string> warehouses, bool overrideStructure, bool useBatchSize, List<RollingUpBillOfMaterials> allowedItems)
        {
            var result = new Result();
            try
            {
                this.warehouses = warehouses ?? new List<string>();
                this.overrideStructure = overrideStructure;
                this.useBatchSize = useBatchSize;
                perWarehouse = CostingTools.GetIsItemCostManagedPerWarehouse(token);
                foreach (RollingUpBillOfMaterials bom in items)
                {
                    RollUpBillOfMaterials(bom.ItemCode, bom.Revision);
                }
            }
            catch (Exception ex)
            {
                result.Add(new Error(ex.Message));
            }
            return result;
        }

        /// <summary>
        /// The unit total costs (material, resources, fixed, variable overhead, total) of the bill's item made on the
        /// routing in batches of the size given, its components at their stored costs (of the warehouse when costs are
        /// kept per warehouse).
        /// </summary>
        public double[] CalculateSingle(string itemCode, string revision, string routing, string warehouse, double batchSize)
        {
            perWarehouse = CostingTools.GetIsItemCostManagedPerWarehouse(token);
            warehouses = new List<string>();
            double[] lower, level;
            Calculate(itemCode, revision, GetCosting(itemCode, revision), warehouse ?? string.Empty, routing ?? string.Empty, batchSize, out lower, out level);
            return lower.Select((value, i) => value + level[i]).ToArray();
        }

        private void RollUpBillOfMaterials(string itemCode, string revision)
        {
            if (!rolled.Add(itemCode + "\u0001" + revision))
            {
                return;
            }
            string costing = GetCosting(itemCode, revision);
            if (costing == null)
            {
                return;
            }
            List<object[]> lines = Rows("SELECT \"LineId\", \"U_WhsCode\", \"U_RtgCode\" FROM \"@DORBEFEN_ITC5\" WHERE \"Code\" = @p0", costing);
            foreach (object[] line in lines)
            {
                string warehouse = Convert.ToString(line[1]) ?? string.Empty;
                if (perWarehouse && !warehouses.Contains(warehouse))
                {
                    continue;
                }
                double[] lower, level;
                Calculate(itemCode, revision, costing, warehouse, Convert.ToString(line[2]) ?? string.Empty, 0, out lower, out level);
                var values = new List<object> { costing, line[0] };
                string[] parts = { "Material", "Resources", "FixOH", "VarOH", "Total" };
                double[] total = new double[5];
                var sets = new List<string>();
                for (int i = 0; i < 5; i++)
                {
                    total[i] = lower[i] + level[i];
                    foreach (var column in new[] { new { Prefix = "ATL", Value = level[i] }, new { Prefix = "LL", Value = lower[i] }, new { Prefix = "CA", Value = 0.0 }, new { Prefix = "TC", Value = total[i] } })
                    {
                        values.Add(column.Value.ToString(CultureInfo.InvariantCulture));
                        sets.Add("\"U_" + column.Prefix + parts[i] + "\" = @p" + (values.Count - 1));
                    }
                }
                QueryManager.CreateRecordset(token).DoQuery("UPDATE \"@DORBEFEN_ITC5\" SET " + string.Join(", ", sets) + " WHERE \"Code\" = @p0 AND \"LineId\" = @p1", values.ToArray());
            }
        }

        /// <summary>Unit costs (material, resources, fixed, variable overhead, total) from the lower level and this level.</summary>
        private void Calculate(string itemCode, string revision, string costing, string warehouse, string routing, double batchSize, out double[] lower, out double[] level)
        {
            lower = new double[5];
            level = new double[5];
            List<object[]> header = Rows("SELECT \"Code\", \"U_Quantity\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = @p0 AND \"U_Revision\" = @p1", itemCode, revision);
            if (header.Count == 0)
            {
                return;
            }
            string bom = Convert.ToString(header[0][0]);
            double quantity = Number(header[0][1]) > 0 ? Number(header[0][1]) : 1;
            double batch = quantity;
            if (batchSize > 0)
            {
                batch = batchSize;
            }
            else if (useBatchSize)
            {
                double optimal = Number(QueryManager.ExecuteSimpleQuery<object>(token, "@DORBEFEN_OITC", "U_OptCostBatchSize", "Code", costing));
                batch = optimal > 0 ? optimal : batch;
            }
            batch = batch > 0 ? batch : 1;
            foreach (object[] component in Rows("SELECT \"U_ItemCode\", \"U_Revision\", \"U_Result\" FROM \"@DORBEFEN_BOM1\" WHERE \"Code\" = @p0", bom))
            {
                double[] unit = GetUnitCost(Convert.ToString(component[0]), Convert.ToString(component[1]) ?? string.Empty, warehouse);
                for (int i = 0; i < 4; i++)
                {
                    lower[i] += unit[i] * Number(component[2]) / quantity;
                }
            }
            foreach (object[] resource in Rows("SELECT T0.\"U_QueueRate\", T0.\"U_QueueTime\", T0.\"U_SetupRate\", T0.\"U_SetupTime\", T0.\"U_RunRate\", T0.\"U_RunTime\", " +
                "T0.\"U_StockRate\", T0.\"U_StockTime\", T0.\"U_HasCycles\", T0.\"U_CycleCap\", T0.\"U_NrOfResources\", T1.\"U_CostType\", T1.\"U_HourRate\", T1.\"U_FixOH\", T1.\"U_VarOH\" " +
                "FROM \"@DORBEFEN_BOM16\" T0 INNER JOIN \"@DORBEFEN_ORCT\" T2 ON T2.\"U_RscCode\" = T0.\"U_RscCode\" AND T2.\"U_CostCategoryCode\" = @p2 " +
                "INNER JOIN \"@DORBEFEN_RCT1\" T1 ON T1.\"Code\" = T2.\"Code\" WHERE T0.\"Code\" = @p0 AND T0.\"U_RtgCode\" = @p1", bom, routing, costCategory))
            {
                int type = Array.IndexOf(new[] { "QT", "ST", "RT", "TT" }, Convert.ToString(resource[11]));
                if (type < 0)
                {
                    continue;
                }
                double hours = Seconds(type, resource, batch) / 3600;
                level[1] += hours * Number(resource[12]) / batch;
                level[2] += hours * Number(resource[13]) / batch;
                level[3] += hours * Number(resource[14]) / batch;
            }
            lower[4] = lower[0] + lower[1] + lower[2] + lower[3];
            level[4] = level[0] + level[1] + level[2] + level[3];
        }

        /// <summary>The seconds of a time type (0 queue, 1 setup, 2 run, 3 stock) for a batch of the quantity.</summary>
        internal static double Seconds(int type, object[] resource, double quantity)
        {
            string unit = Convert.ToString(resource[type * 2]);
            double time = Number(resource[type * 2 + 1]);
            double resources = Math.Max(Number(resource[10]), 1);
            var scales = new Dictionary<string, double> { { "FS", 1 }, { "FM", 60 }, { "FH", 3600 }, { "SPP", 1 }, { "MPP", 60 }, { "HPP", 3600 }, { "PPS", 1 }, { "PPM", 60 }, { "PPH", 3600 } };
            double scale = unit != null && scales.ContainsKey(unit) ? scales[unit] : 0;
            if (unit == "FS" || unit == "FM" || unit == "FH")
            {
                double cycles = type == 2 && Convert.ToString(resource[8]) == "Y" && Number(resource[9]) > 0 ? Math.Ceiling(quantity / resources / Number(resource[9])) : 1;
                return cycles * time * scale;
            }
            if (type == 2 && (unit == "SPP" || unit == "MPP" || unit == "HPP"))
            {
                return time * quantity * scale / resources;
            }
            if (type == 2 && (unit == "PPS" || unit == "PPM" || unit == "PPH") && time != 0)
            {
                return quantity / resources / time * scale;
            }
            return 0;
        }

        private double[] GetUnitCost(string itemCode, string revision, string warehouse)
        {
            if (string.IsNullOrEmpty(revision))
            {
                revision = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintainableItemTools.GetDefaultRevision(token, itemCode);
            }
            if (overrideStructure && Rows("SELECT \"Code\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = @p0 AND \"U_Revision\" = @p1", itemCode, revision).Count > 0)
            {
                RollUpBillOfMaterials(itemCode, revision);
            }
            var unit = new double[5];
            string costing = GetCosting(itemCode, revision);
            if (costing == null)
            {
                return unit;
            }
            List<object[]> rolledCost = Rows("SELECT \"U_TCMaterial\", \"U_TCResources\", \"U_TCFixOH\", \"U_TCVarOH\" FROM \"@DORBEFEN_ITC5\" WHERE \"Code\" = @p0 AND \"U_Use\" = 'Y' AND (@p2 = 'N' OR COALESCE(\"U_WhsCode\", '') = @p1)", costing, warehouse, perWarehouse ? "Y" : "N");
            List<object[]> line = rolledCost.Count > 0 ? rolledCost
                : Rows("SELECT \"U_ItemCost\", 0, \"U_FixOHSubTotal\", \"U_VarOHSubTotal\" FROM \"@DORBEFEN_ITC1\" WHERE \"Code\" = @p0 AND (@p2 = 'N' OR COALESCE(\"U_WhsCode\", '') = @p1)", costing, warehouse, perWarehouse ? "Y" : "N");
            if (line.Count > 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    unit[i] = Number(line[0][i]);
                }
            }
            return unit;
        }

        private string GetCosting(string itemCode, string revision)
        {
            List<object[]> rows = Rows("SELECT \"Code\" FROM \"@DORBEFEN_OITC\" WHERE \"U_ItemCode\" = @p0 AND \"U_RevCode\" = @p1 AND \"U_CostCategoryCode\" = @p2", itemCode, revision, costCategory);
            return rows.Count == 0 ? null : Convert.ToString(rows[0][0]);
        }

        private List<object[]> Rows(string sql, params object[] values)
        {
            var rows = new List<object[]>();
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(sql, values);
            for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
            {
                var row = new object[rs.Fields.Count];
                for (int j = 0; j < row.Length; j++)
                {
                    row[j] = rs.Fields.Item(j).Value;
                }
                rows.Add(row);
            }
            return rows;
        }

        private static double Number(object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out double number) ? number : 0;
        }
    }
}
