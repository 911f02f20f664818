/*
 * Carries one resource's costing figures: a time span, hour rate and cost per hour as doubles, and
 * fixed overhead, variable overhead and total as decimals.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials
{
    public class ResourceCostingDto
    {
        private TimeSpan _timeSpan;
        private double _hourRate;
        private double _costHour;
        private decimal _fixedOverhead;
        private decimal _variableOverhead;
        private decimal _total;

        public TimeSpan TimeSpan { get => _timeSpan; set => _timeSpan = value; }
        public double HourRate { get => _hourRate; set => _hourRate = value; }
        public double CostHour { get => _costHour; set => _costHour = value; }
        public decimal FixedOverhead { get => _fixedOverhead; set => _fixedOverhead = value; }
        public decimal VariableOverhead { get => _variableOverhead; set => _variableOverhead = value; }
        /// <summary>
        /// Total is stored as given; nothing here sums the overheads, so whoever sets it keeps it
        /// consistent.
        /// </summary>
        public decimal Total { get => _total; set => _total = value; }
    }
}
