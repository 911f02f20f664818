/*
 * Copies the costs of one cost category onto another using SQL updates. For each item revision,
 * RollOver finds the item costing codes for the source and target categories and adds a target
 * costing when none exists. It then overwrites the target's costing lines and rolled costs with
 * the source values, pairing rows on matching key columns. With resources, it does the same for
 * every resource costing of the source category. The first exception stops the run and comes back
 * as a single error in the Result, and the updates already made stay in place.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Costing.Data;
using CylaLia.ProcessForce.API.Documents.Costing;

namespace CylaLia.ProcessForce.API.Costing.Performers
{
    /// <summary>
    /// The cost roll-over: copies the costs of one cost category onto another. For each item and revision,
    /// the costing lines (@DORBEFEN_ITC1: cost, overheads, total) and the rolled costs (@DORBEFEN_ITC5) of its
    /// item costing of the source category overwrite those of its item costing of the target category, line by
    /// line of the same warehouse (and routing), in the given warehouses when costs are kept per warehouse.
    /// With resources, each resource costing's lines (@DORBEFEN_RCT1, by cost type) likewise.
    /// A target costing that is not there is made first (as a costing is made, with its lines); a target line that
    /// is not there is not made; cost types and price lists stay the target's.
    /// </summary>
    public class RollOverPerformer
    {
        /// <summary>
        /// Only these columns are copied from a source row to its matching target row; all other
        /// columns of the target lines keep their values.
        /// </summary>
        private static readonly string[] CostingLineColumns = { "U_ItemCost", "U_FixOH", "U_FixOHPrct", "U_FixOHPrctCost", "U_FixOHOther", "U_FixOHSubTotal", "U_VarOH", "U_VarOHPrct", "U_VarOHPrctCost", "U_VarOHOther", "U_VarOHSubTotal", "U_Total" };
        private static readonly string[] RolledCostColumns = { "U_ATLMaterial", "U_ATLResources", "U_ATLFixOH", "U_ATLVarOH", "U_ATLTotal", "U_LLMaterial", "U_LLResources", "U_LLFixOH", "U_LLVarOH", "U_LLTotal", "U_CAMaterial", "U_CAResources", "U_CAFixOH", "U_CAVarOH", "U_CATotal", "U_TCMaterial", "U_TCResources", "U_TCFixOH", "U_TCVarOH", "U_TCTotal" };
        private static readonly string[] ResourceLineColumns = { "U_HourRate", "U_FixOH", "U_FixOHPrct", "U_FixOHPrctCost", "U_FixOHOther", "U_FixOHSubTotal", "U_VarOH", "U_VarOHPrct", "U_VarOHPrctCost", "U_VarOHOther", "U_VarOHSubTotal", "U_Total" };

        private readonly string token;
        private readonly List<RollOverItem> items;
        private readonly List<string> warehouses;
        private readonly string fromCostCategory;
        private readonly string toCostCategory;

        public RollOverPerformer(string token, List<RollOverItem> items, List<string> warehouses, string fromCostCategory, string toCostCategory)
        {
            this.token = token;
            // A null items list becomes empty, so nothing is rolled over. A null warehouse list
            // becomes empty, so with per-warehouse costs no line is copied at all.
            this.items = items ?? new List<RollOverItem>();
            this.warehouses = warehouses ?? new List<string>();
            this.fromCostCategory = fromCostCategory;
            this.toCostCategory = toCostCategory;
        }

        public Result RollOver(bool withResources)
        {
            var result = new Result();
            try
            {
                // Read once for the whole run. When true, every item line copy is limited to the
                // warehouses given.
                bool perWarehouse = CostingTools.GetIsItemCostManagedPerWarehouse(token);
                foreach (RollOverItem item in items)
                {
                    foreach (Revision revision in item.Revisions)
                    {
                        string source = GetCode("@DORBEFEN_OITC", "U_ItemCode", item.ItemCode, revision.Code, fromCostCategory);
                        // An item revision with no costing in the source category is skipped, and
                        // nothing is made for it in the target category.
                        if (source == null)
                        {
                            continue;
                        }
                        string target = GetCode("@DORBEFEN_OITC", "U_ItemCode", item.ItemCode, revision.Code, toCostCategory);
                        if (target == null)
                        {
                            var costing = new Documents.Costing.ItemCosting.ItemCosting(token) { U_ItemCode = item.ItemCode, U_RevCode = revision.Code, U_CostCategoryCode = toCostCategory };
                            // A nonzero result from Add counts as failure. The exception ends the
                            // whole run, and items already processed keep their copied values.
                            if (costing.Add() != 0)
                            {
                                throw new System.Exception(costing.ErrorDescription);
                            }
                            target = costing.Code;
                        }
                        // ITC1 lines are paired on warehouse alone, and ITC5 rolled costs on
                        // warehouse and routing. A target line with no source line of equal keys
                        // keeps its own values.
                        CopyLines("@DORBEFEN_ITC1", CostingLineColumns, new[] { "U_WhsCode" }, source, target, perWarehouse);
                        CopyLines("@DORBEFEN_ITC5", RolledCostColumns, new[] { "U_WhsCode", "U_RtgCode" }, source, target, perWarehouse);
                    }
                }
                if (withResources)
                {
                    CTRecordset resources = QueryManager.CreateRecordset(token);
                    resources.DoQuery("SELECT \"Code\", \"U_RscCode\" FROM \"@DORBEFEN_ORCT\" WHERE \"U_CostCategoryCode\" = @p0", fromCostCategory);
                    // All resource costings of the source category are collected into pairs of
                    // (costing code, resource code) before any target is looked up or added.
                    var pairs = new List<string[]>();
                    for (int i = 0; i < resources.RecordCount; i++, resources.MoveNext())
                    {
                        pairs.Add(new[] { (string)resources.Fields.Item("Code").Value, (string)resources.Fields.Item("U_RscCode").Value });
                    }
                    foreach (string[] pair in pairs)
                    {
                        // A null revision makes GetCode drop the revision filter, so the resource
                        // costing is found by resource and category only.
                        string target = GetCode("@DORBEFEN_ORCT", "U_RscCode", pair[1], null, toCostCategory);
                        if (target == null)
                        {
                            var costing = new Documents.Costing.ResourceCosting.ResourceCosting(token) { U_RscCode = pair[1], U_CostCategoryCode = toCostCategory };
                            if (costing.Add() != 0)
                            {
                                throw new System.Exception(costing.ErrorDescription);
                            }
                            target = costing.Code;
                        }
                        // Resource lines are paired on cost type and are never limited by
                        // warehouse, because perWarehouse is passed as false.
                        CopyLines("@DORBEFEN_RCT1", ResourceLineColumns, new[] { "U_CostType" }, pair[0], target, false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Only the exception message is kept, as one error in the Result.
                result.Add(new Error(ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Returns the Code of the first row with the given key and cost category, and also
        /// revision when one is given, or null when no row matches. The table and key field names
        /// are placed in the SQL text; the values are passed as parameters.
        /// </summary>
        private string GetCode(string table, string keyField, string key, string revision, string costCategory)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            if (revision == null)
            {
                rs.DoQuery("SELECT \"Code\" FROM \"" + table + "\" WHERE \"" + keyField + "\" = @p0 AND \"U_CostCategoryCode\" = @p1", key, costCategory);
            }
            else
            {
                rs.DoQuery("SELECT \"Code\" FROM \"" + table + "\" WHERE \"" + keyField + "\" = @p0 AND \"U_RevCode\" = @p1 AND \"U_CostCategoryCode\" = @p2", key, revision, costCategory);
            }
            return rs.RecordCount == 0 ? null : (string)rs.Fields.Item("Code").Value;
        }

        private void CopyLines(string table, string[] columns, string[] matchFields, string source, string target, bool perWarehouse)
        {
            var values = new List<object> { target, source };
            string sql = "UPDATE \"" + table + "\" SET " + string.Join(", ", columns.Select(c => "\"" + c + "\" = S.\"" + c + "\"")) +
                " FROM \"" + table + "\" S WHERE \"" + table + "\".\"Code\" = @p0 AND S.\"Code\" = @p1" +
                string.Concat(matchFields.Select(f => " AND COALESCE(\"" + table + "\".\"" + f + "\", '') = COALESCE(S.\"" + f + "\", '')"));
            if (perWarehouse)
            {
                // Warehouse parameters start at @p2 because @p0 and @p1 already hold the target
                // and source codes.
                sql += " AND S.\"U_WhsCode\" IN (" + string.Join(", ", warehouses.Select((w, i) => "@p" + (i + 2))) + ")";
                values.AddRange(warehouses);
                // With no warehouses the IN list would be empty, so no statement runs and the
                // target lines stay unchanged.
                if (warehouses.Count == 0)
                {
                    return;
                }
            }
            CTRecordset rs = QueryManager.CreateRecordset(token);
            // A single statement updates every matching target line at once.
            rs.DoQuery(sql, values.ToArray());
        }
    }
}
