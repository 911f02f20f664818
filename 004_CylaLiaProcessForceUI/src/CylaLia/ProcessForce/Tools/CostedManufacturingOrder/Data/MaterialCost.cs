/*
 * Describes one material line of a costed manufacturing order with its planned and actual
 * quantities and costs. The variance properties are computed on each read as planned minus actual,
 * so they follow any change to the stored values.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    class MaterialCost
    {
        public string DocumentId { get; set; }
        public string DocumentNo { get; set; }
        public string ItemType { get; set; }
        public string DocumentLineNo { get; set; }
        public bool IsSubstitute { get; set; }
        public string Sequence { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public double PlannedQuantity { get; set; }
        public double ActualQuantity { get; set; }
        /// <summary>
        /// Example: planned 10 and actual 12 give -2, so a negative value means more was used than
        /// planned.
        /// </summary>
        public double QuantityVariance { get { return this.PlannedQuantity - this.ActualQuantity; } }
        public double PlannedCost { get; set; }
        public double ActualCost { get; set; }
        /// <summary>
        /// Positive when the actual cost is below the planned cost; e.g. planned 120, actual 100 gives 20.
        /// </summary>
        public double CostVariance { get { return this.PlannedCost - this.ActualCost; } }
        public double PlannedFixedOverheadCost { get; set; }
        public double PlannedVariableOverheadCost { get; set; }
        public double PlannedTotalCost { get; set; }
        public double ActualTotalCost { get; set; }
        public double TotalCostVariance { get { return this.PlannedTotalCost - this.ActualTotalCost; } }
        public double PlannedUoMCost { get; set; }
        public double ActualUoMCost { get; set; }
        public double UoMCostVariance { get { return this.PlannedUoMCost - this.ActualUoMCost; } }
        /// <summary>
        /// Every string starts empty and every number at zero, so a fresh line adds nothing when
        /// summed, and ManufacturingOrderData's type checks skip a line whose ItemType is empty.
        /// </summary>
        public MaterialCost()
        {
            this.DocumentId = "";
            this.DocumentNo = "";
            this.ItemType = "";
            this.DocumentLineNo = "";
            this.IsSubstitute = false;
            this.Sequence = "";
            this.ItemCode = "";
            this.ItemName = "";
            this.PlannedQuantity = 0;
            this.ActualQuantity = 0;
            this.PlannedCost = 0;
            this.ActualCost = 0;
            this.PlannedFixedOverheadCost = 0;
            this.PlannedVariableOverheadCost = 0;
            this.PlannedTotalCost = 0;
            this.ActualTotalCost = 0;
            this.PlannedUoMCost = 0;
            this.ActualUoMCost = 0;
        }
    }
}
