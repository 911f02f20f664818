/*
 * Aggregates the material and resource lines of one costed manufacturing order into header cost
 * totals and per-item-type summaries. HeaderCosts is a table keyed by section and then cost type,
 * and Summary holds one MaterialCost accumulator for each of "IT", "CP" and "SC";
 * InitializeHeaderCosts rebuilds both at zero. RecalculateHeaderCosts resets both tables, folds
 * each material into HeaderCosts, clamps selected negative material totals to zero, and only then
 * adds each resource. RecalculateSummaryCosts adds to Summary without resetting it, so its totals
 * are correct only once after a reset by the constructor or RecalculateHeaderCosts.
 */
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    class ManufacturingOrderData
    {
        public HeaderDetails Header { get; set; }
        public List<MaterialCost> Materials { get; set; }
        /// <summary>
        /// Every section and cost type pair used by the add and clamp methods is seeded with 0 in
        /// InitializeHeaderCosts, so the += and indexer reads never hit a missing key.
        /// </summary>
        public Dictionary<SectionType, Dictionary<CostType, double>> HeaderCosts { get; set; }
        public List<ResourceCost> Resources { get; set; }
        /// <summary>
        /// SummarizeMaterial indexes this directly and relies on the three keys seeded in
        /// InitializeHeaderCosts.
        /// </summary>
        public Dictionary<string, MaterialCost> Summary { get; set; }
        public ManufacturingOrderData()
        {
            Header = new HeaderDetails();
            Materials = new List<MaterialCost>();
            Resources = new List<ResourceCost>();
            // InitializeHeaderCosts on the next line replaces this dictionary straight away.
            Summary = new Dictionary<string, MaterialCost>();
            InitializeHeaderCosts();
        }
        /// <summary>
        /// Builds new dictionaries rather than zeroing the old ones, giving each of the three
        /// sections eight cost types at 0 and giving Summary empty accumulators. A reference to an
        /// earlier dictionary keeps its old values.
        /// </summary>
        private void InitializeHeaderCosts()
        {
            HeaderCosts = new Dictionary<SectionType, Dictionary<CostType, double>>(1);
            HeaderCosts.Add(
                SectionType.Planned,
                new Dictionary<CostType, double>(1)
            );
            HeaderCosts[SectionType.Planned].Add(CostType.MaterialCost, 0);
            HeaderCosts[SectionType.Planned].Add(CostType.MaterialFixedOverheadCost, 0);
            HeaderCosts[SectionType.Planned].Add(CostType.MaterialVariableOverheadCost, 0);
            HeaderCosts[SectionType.Planned].Add(CostType.ResourceCost, 0);
            HeaderCosts[SectionType.Planned].Add(CostType.ResourceFixedOverheadCost, 0);
            HeaderCosts[SectionType.Planned].Add(CostType.ResourceVariableOverheadCost, 0);
            HeaderCosts[SectionType.Planned].Add(CostType.TotalCost, 0);
            HeaderCosts[SectionType.Planned].Add(CostType.UoMCost, 0);

            HeaderCosts.Add(
                SectionType.Actual,
                new Dictionary<CostType, double>(1)
            );
            HeaderCosts[SectionType.Actual].Add(CostType.MaterialCost, 0);
            HeaderCosts[SectionType.Actual].Add(CostType.MaterialFixedOverheadCost, 0);
            HeaderCosts[SectionType.Actual].Add(CostType.MaterialVariableOverheadCost, 0);
            HeaderCosts[SectionType.Actual].Add(CostType.ResourceCost, 0);
            HeaderCosts[SectionType.Actual].Add(CostType.ResourceFixedOverheadCost, 0);
            HeaderCosts[SectionType.Actual].Add(CostType.ResourceVariableOverheadCost, 0);
            HeaderCosts[SectionType.Actual].Add(CostType.TotalCost, 0);
            HeaderCosts[SectionType.Actual].Add(CostType.UoMCost, 0);

            HeaderCosts.Add(
                SectionType.Variance,
                new Dictionary<CostType, double>(1)
            );
            HeaderCosts[SectionType.Variance].Add(CostType.MaterialCost, 0);
            HeaderCosts[SectionType.Variance].Add(CostType.MaterialFixedOverheadCost, 0);
            HeaderCosts[SectionType.Variance].Add(CostType.MaterialVariableOverheadCost, 0);
            HeaderCosts[SectionType.Variance].Add(CostType.ResourceCost, 0);
            HeaderCosts[SectionType.Variance].Add(CostType.ResourceFixedOverheadCost, 0);
            HeaderCosts[SectionType.Variance].Add(CostType.ResourceVariableOverheadCost, 0);
            HeaderCosts[SectionType.Variance].Add(CostType.TotalCost, 0);
            HeaderCosts[SectionType.Variance].Add(CostType.UoMCost, 0);

            Summary = new Dictionary<string, MaterialCost>(1);
            Summary.Add("IT", new MaterialCost());
            Summary.Add("CP", new MaterialCost());
            Summary.Add("SC", new MaterialCost());
        }
        /// <summary>
        /// Materials are summed and clamped before resources are added, so the clamp sees only
        /// material amounts. Example: an "IT" line planned at 100 and a "CP" line planned at 150
        /// leave Planned MaterialCost and TotalCost at -50, and both are clamped to 0. A resource
        /// with planned 50 + 10 + 5 then makes Planned TotalCost 65, not 15.
        /// </summary>
        [Log]
        internal void RecalculateHeaderCosts()
        {
            // This also resets Summary, so RecalculateSummaryCosts has to run after this call when
            // both are used.
            InitializeHeaderCosts();
            foreach (MaterialCost material in this.Materials)
            {
                AddMaterialCost(material);
            }
            // Only these Planned and Actual entries are clamped; Variance entries stay as summed
            // and can remain negative.
            CorrectNegativeCost(SectionType.Planned, CostType.MaterialCost);
            CorrectNegativeCost(SectionType.Planned, CostType.MaterialFixedOverheadCost);
            CorrectNegativeCost(SectionType.Planned, CostType.MaterialVariableOverheadCost);
            CorrectNegativeCost(SectionType.Planned, CostType.TotalCost);
            CorrectNegativeCost(SectionType.Planned, CostType.UoMCost);
            CorrectNegativeCost(SectionType.Actual, CostType.MaterialCost);
            CorrectNegativeCost(SectionType.Actual, CostType.TotalCost);
            CorrectNegativeCost(SectionType.Actual, CostType.UoMCost);
            foreach (ResourceCost resource in this.Resources)
            {
                AddResourceCost(resource);
            }
        }
        /// <summary>
        /// Adds every material into Summary without clearing it first, so a second call without
        /// RecalculateHeaderCosts in between counts each material again.
        /// </summary>
        [Log]
        internal void RecalculateSummaryCosts()
        {
            foreach (MaterialCost material in this.Materials)
            {
                SummarizeMaterial(material);
            }
        }
        /// <summary>
        /// "IT", "CP" and "SC" lines go into their own bucket, "SV" lines are counted under "IT",
        /// and any other type, including empty, is skipped. Only quantities, planned and actual
        /// base cost, planned overheads and planned total are summed. For example, two "SV" lines
        /// with planned quantities 2 and 3 add 5 to the "IT" PlannedQuantity.
        /// </summary>
        private void SummarizeMaterial(MaterialCost material)
        {
            if (!string.IsNullOrEmpty(material.ItemType) &&
                (material.ItemType == "IT" || material.ItemType == "CP" || material.ItemType == "SC"))
            {
                Summary[material.ItemType].PlannedQuantity += material.PlannedQuantity;
                Summary[material.ItemType].ActualQuantity += material.ActualQuantity;
                Summary[material.ItemType].PlannedCost += material.PlannedCost;
                Summary[material.ItemType].ActualCost += material.ActualCost;
                Summary[material.ItemType].PlannedFixedOverheadCost += material.PlannedFixedOverheadCost;
                Summary[material.ItemType].PlannedVariableOverheadCost += material.PlannedVariableOverheadCost;
                Summary[material.ItemType].PlannedTotalCost += material.PlannedTotalCost;
            }
            if (!string.IsNullOrEmpty(material.ItemType) &&
                (material.ItemType == "SV"))
            {
                Summary["IT"].PlannedQuantity += material.PlannedQuantity;
                Summary["IT"].ActualQuantity += material.ActualQuantity;
                Summary["IT"].PlannedCost += material.PlannedCost;
                Summary["IT"].ActualCost += material.ActualCost;
                Summary["IT"].PlannedFixedOverheadCost += material.PlannedFixedOverheadCost;
                Summary["IT"].PlannedVariableOverheadCost += material.PlannedVariableOverheadCost;
                Summary["IT"].PlannedTotalCost += material.PlannedTotalCost;
            }
        }
        /// <summary>
        /// "IT" and "SV" lines add to the header, "CP" and "SC" lines subtract from it, and other
        /// types leave it unchanged. Planned also receives both overhead amounts, while Actual and
        /// Variance get only base, total and UoM cost. Example: an "IT" line planned at 100 and
        /// actual at 90 adds 100 to Planned, 90 to Actual and its CostVariance of 10 to Variance
        /// MaterialCost.
        /// </summary>
        private void AddMaterialCost(MaterialCost material)
        {
            if (material.ItemType == "IT" || material.ItemType == "SV")
            {
                HeaderCosts[SectionType.Planned][CostType.MaterialCost] += material.PlannedCost;
                HeaderCosts[SectionType.Planned][CostType.MaterialFixedOverheadCost] += material.PlannedFixedOverheadCost;
                HeaderCosts[SectionType.Planned][CostType.MaterialVariableOverheadCost] += material.PlannedVariableOverheadCost;
                HeaderCosts[SectionType.Planned][CostType.TotalCost] += material.PlannedTotalCost;
                HeaderCosts[SectionType.Planned][CostType.UoMCost] += material.PlannedUoMCost;
                HeaderCosts[SectionType.Actual][CostType.MaterialCost] += material.ActualCost;
                HeaderCosts[SectionType.Actual][CostType.TotalCost] += material.ActualTotalCost;
                HeaderCosts[SectionType.Actual][CostType.UoMCost] += material.ActualUoMCost;
                HeaderCosts[SectionType.Variance][CostType.MaterialCost] += material.CostVariance;
                HeaderCosts[SectionType.Variance][CostType.TotalCost] += material.TotalCostVariance;
                HeaderCosts[SectionType.Variance][CostType.UoMCost] += material.UoMCostVariance;
            }
            else if (material.ItemType == "CP" || material.ItemType == "SC")
            {
                HeaderCosts[SectionType.Planned][CostType.MaterialCost] -= material.PlannedCost;
                HeaderCosts[SectionType.Planned][CostType.MaterialFixedOverheadCost] -= material.PlannedFixedOverheadCost;
                HeaderCosts[SectionType.Planned][CostType.MaterialVariableOverheadCost] -= material.PlannedVariableOverheadCost;
                HeaderCosts[SectionType.Planned][CostType.TotalCost] -= material.PlannedTotalCost;
                HeaderCosts[SectionType.Planned][CostType.UoMCost] -= material.PlannedUoMCost;
                HeaderCosts[SectionType.Actual][CostType.MaterialCost] -= material.ActualCost;
                HeaderCosts[SectionType.Actual][CostType.TotalCost] -= material.ActualTotalCost;
                HeaderCosts[SectionType.Actual][CostType.UoMCost] -= material.ActualUoMCost;
                HeaderCosts[SectionType.Variance][CostType.MaterialCost] -= material.CostVariance;
                HeaderCosts[SectionType.Variance][CostType.TotalCost] -= material.TotalCostVariance;
                HeaderCosts[SectionType.Variance][CostType.UoMCost] -= material.UoMCostVariance;
            }
        }
        /// <summary>
        /// Sets one header entry to 0 when it is below zero; the pair must already be seeded by
        /// InitializeHeaderCosts, or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private void CorrectNegativeCost(SectionType section, CostType costType)
        {
            if (HeaderCosts[section][costType] < 0)
            {
                HeaderCosts[section][costType] = 0;
            }
        }
        /// <summary>
        /// Reads the resource's stored totals, so RefreshTotalCosts must have run on it for the
        /// header to reflect its times. Each component goes to its own entry, and TotalCost gets
        /// their sum; for example, actual 40 + 8 + 2 adds 50.
        /// </summary>
        private void AddResourceCost(ResourceCost resource)
        {
            HeaderCosts[SectionType.Planned][CostType.ResourceCost] += resource.TotalPlannedCost;
            HeaderCosts[SectionType.Planned][CostType.ResourceFixedOverheadCost] += resource.TotalPlannedFixedOverHeadCost;
            HeaderCosts[SectionType.Planned][CostType.ResourceVariableOverheadCost] += resource.TotalPlannedVariableOverHeadCost;
            HeaderCosts[SectionType.Planned][CostType.TotalCost] += resource.TotalPlannedCost + resource.TotalPlannedFixedOverHeadCost + resource.TotalPlannedVariableOverHeadCost;

            HeaderCosts[SectionType.Actual][CostType.ResourceCost] += resource.TotalActualCost;
            HeaderCosts[SectionType.Actual][CostType.ResourceFixedOverheadCost] += resource.TotalActualFixedOverHeadCost;
            HeaderCosts[SectionType.Actual][CostType.ResourceVariableOverheadCost] += resource.TotalActualVariableOverHeadCost;
            HeaderCosts[SectionType.Actual][CostType.TotalCost] += resource.TotalActualCost + resource.TotalActualFixedOverHeadCost + resource.TotalActualVariableOverHeadCost;

            HeaderCosts[SectionType.Variance][CostType.ResourceCost] += resource.TotalVarianceCost;
            HeaderCosts[SectionType.Variance][CostType.ResourceFixedOverheadCost] += resource.TotalVarianceFixedOverHeadCost;
            HeaderCosts[SectionType.Variance][CostType.ResourceVariableOverheadCost] += resource.TotalVarianceVariableOverHeadCost;
            HeaderCosts[SectionType.Variance][CostType.TotalCost] += resource.TotalVarianceCost + resource.TotalVarianceFixedOverHeadCost + resource.TotalVarianceVariableOverHeadCost;
        }
    }
}
