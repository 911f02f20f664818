/*
 * Holds one operation line's resource data: its time entries in Times and nine stored cost totals
 * for the planned, actual and variance sections. The totals are plain settable values that change
 * only when assigned or when RefreshTotalCosts rebuilds them from Times. ManufacturingOrderData
 * reads them directly when it builds header costs.
 */
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    class ResourceCost
    {
        public string DocumentId { get; set; }
        public bool IsActive { get; set; }
        public string DocumentBaseLineNo { get; set; }
        public string DocumentLineNo { get; set; }
        public int Sequence { get; set; }
        public string OperationCode { get; set; }
        public string OperationName { get; set; }
        public OperationStatus Status { get; set; }
        public string ResourceCode { get; set; }
        public string ResourceName { get; set; }
        /// <summary>
        /// InitializeTimes seeds this with one ResourceTime each for Queue, Run, Setup and Stock;
        /// RefreshTotalCosts sums whatever entries the dictionary holds when it runs.
        /// </summary>
        public Dictionary<ResourceTimeType, ResourceTime> Times { get; set; }
        public double TotalPlannedCost { get; set; }
        public double TotalPlannedFixedOverHeadCost { get; set; }
        public double TotalPlannedVariableOverHeadCost { get; set; }
        public double TotalActualCost { get; set; }
        public double TotalActualFixedOverHeadCost { get; set; }
        public double TotalActualVariableOverHeadCost { get; set; }
        /// <summary>
        /// The variance totals are summed from each time entry's own variance figures rather than
        /// derived here as planned minus actual.
        /// </summary>
        public double TotalVarianceCost { get; set; }
        public double TotalVarianceFixedOverHeadCost { get; set; }
        public double TotalVarianceVariableOverHeadCost { get; set; }
        public ResourceCost()
        {
            this.DocumentId = "";
            this.IsActive = false;
            this.DocumentBaseLineNo = "";
            this.DocumentLineNo = "";
            this.Sequence = 0;
            this.OperationCode = "";
            this.OperationName = "";
            this.Status = OperationStatus.Unknown;
            this.ResourceCode = "";
            this.ResourceName = "";
            this.TotalPlannedCost = 0;
            this.TotalPlannedFixedOverHeadCost = 0;
            this.TotalPlannedVariableOverHeadCost = 0;
            this.TotalActualCost = 0;
            this.TotalActualFixedOverHeadCost = 0;
            this.TotalActualVariableOverHeadCost = 0;
            this.TotalVarianceCost = 0;
            this.TotalVarianceFixedOverHeadCost = 0;
            this.TotalVarianceVariableOverHeadCost = 0;
            // Runs after the totals are zeroed, so a new instance has four time entries and all
            // totals at zero.
            InitializeTimes();
        }
        private void InitializeTimes()
        {
            this.Times = new Dictionary<ResourceTimeType, ResourceTime>(1);
            this.Times.Add(ResourceTimeType.Queue, new ResourceTime());
            this.Times.Add(ResourceTimeType.Run, new ResourceTime());
            this.Times.Add(ResourceTimeType.Setup, new ResourceTime());
            this.Times.Add(ResourceTimeType.Stock, new ResourceTime());
        }
        /// <summary>
        /// The loop accumulates with +=, so the totals must be zeroed first; otherwise a second
        /// call would add every time entry on top of the previous totals. Example: Run planned cost
        /// 30 and Setup planned cost 12, with the other entries at 0, give TotalPlannedCost 42 on
        /// every call.
        /// </summary>
        [ExtremeLog]
        public void RefreshTotalCosts()
        {
            this.TotalPlannedCost = 0;
            this.TotalPlannedFixedOverHeadCost = 0;
            this.TotalPlannedVariableOverHeadCost = 0;
            this.TotalActualCost = 0;
            this.TotalActualFixedOverHeadCost = 0;
            this.TotalActualVariableOverHeadCost = 0;
            this.TotalVarianceCost = 0;
            this.TotalVarianceFixedOverHeadCost = 0;
            this.TotalVarianceVariableOverHeadCost = 0;
            foreach (ResourceTimeType timeType in this.Times.Keys)
            {
                TotalPlannedCost += this.Times[timeType].PlannedResourceCost;
                TotalPlannedFixedOverHeadCost += this.Times[timeType].PlannedResourceFixedCost;
                TotalPlannedVariableOverHeadCost += this.Times[timeType].PlannedResourceVariableCost;

                TotalActualCost += this.Times[timeType].ActualResourceCost;
                TotalActualFixedOverHeadCost += this.Times[timeType].ActualResourceFixedCost;
                TotalActualVariableOverHeadCost += this.Times[timeType].ActualResourceVariableCost;
                
                TotalVarianceCost += this.Times[timeType].VarianceResourceCost;
                TotalVarianceFixedOverHeadCost += this.Times[timeType].VarianceResourceFixedCost;
                TotalVarianceVariableOverHeadCost += this.Times[timeType].VarianceResourceVariableCost;
            }
        }
    }
}
