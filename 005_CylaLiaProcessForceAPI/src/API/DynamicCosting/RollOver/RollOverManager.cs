/*
 * Builds a cost roll-over in two calls that must come in order. Initialize queries the matching
 * item rows and groups them into one RollOverItem per item code, each with its revisions. Execute
 * then hands that list, the warehouses and the two cost categories to RollOverPerformer. A failed
 * result is raised as an exception carrying the result's text.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Costing.Data;
using CylaLia.ProcessForce.API.Costing.Performers;
using CylaLia.ProcessForce.API.Queries.CostingQueries;

namespace CylaLia.ProcessForce.API.DynamicCosting.RollOver
{
    /// <summary>
    /// The new costing's cost roll-over (run only on its data layer): selects the items of the range, item
    /// group (-1: any) and item properties condition with their revisions, and copies the source cost
    /// category's costs onto the target's as the roll-over performer does. It makes no inventory revaluation,
    /// so InventoryRevaluationXmlDefinition stays empty.
    /// </summary>
    public class RollOverManager : IDisposable
    {
        private readonly string token, itemFrom, itemTo, fromCostCategory, toCostCategory, itemProperties;
        private readonly int itemGroup;
        private readonly List<string> warehouses;
        private readonly bool withResources;
        /// <summary>
        /// Stays null until Initialize fills it, so Execute needs Initialize to run first.
        /// </summary>
        private List<RollOverItem> items;

        public RollOverManager(string token, string itemFrom, string itemTo, int itemGroup, string fromCostCategory, string toCostCategory,
            List<string> warehouses, string itemProperties, bool withResources)
        {
            this.token = token;
            this.itemFrom = itemFrom;
            this.itemTo = itemTo;
            this.itemGroup = itemGroup;
            this.fromCostCategory = fromCostCategory;
            this.toCostCategory = toCostCategory;
            this.warehouses = warehouses;
            this.itemProperties = itemProperties;
            this.withResources = withResources;
        }

        public bool DisplayMessages { get; set; }

        public bool LogMessagesToFile { get; set; }

        public string InventoryRevaluationXmlDefinition { get; private set; }

        public void Initialize(object parameters = null)
        {
            CTRecordset rs = new CostingBaseQueries().GetRollOverItemsMatchingGroupAndProperties(token, itemFrom, itemTo, itemGroup, itemProperties,
                API.Configuration.Configuration.GetDumbItem(token));
            // One row per revision can repeat an item code, so this map keeps the first
            // RollOverItem created for each code. Later rows add revisions to it, and the list
            // keeps first-seen order. Example: rows A/r1, A/r2, B/r1 give two items, A with two
            // revisions.
            var byCode = new Dictionary<string, RollOverItem>();
            items = new List<RollOverItem>();
            // The counter and MoveNext advance together, so exactly RecordCount rows are read.
            for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
            {
                string itemCode = rs.Fields.Item("OITM_ItemCode").Value;
                if (!byCode.ContainsKey(itemCode))
                {
                    byCode[itemCode] = new RollOverItem(itemCode, new List<Revision>(), ValuationMethod.Default);
                    items.Add(byCode[itemCode]);
                }
                string isDefault = rs.Fields.Item("IDT1_Default").Value;
                // A revision counts as default only when IDT1_Default is exactly "Y"; any other
                // value gives false.
                byCode[itemCode].Revisions.Add(new Revision(rs.Fields.Item("IDT1_RevCode").Value, isDefault == "Y"));
            }
        }

        public void Execute(object parameters = null)
        {
            Result result = new RollOverPerformer(token, items, warehouses, fromCostCategory, toCostCategory).RollOver(withResources);
            if (!result.Success)
            {
                // Any unsuccessful roll-over ends Execute with this exception, which carries the
                // result's own text.
                throw new InvalidOperationException(result.ToString());
            }
        }

        public void Dispose()
        {
        }
    }
}
