/*
 * Holds one row of resource cost data as settable properties with no logic: a time type, total and
 * recorded time, overall, fixed and variable cost, a rate, a cycles flag and a resource count.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails
{
    internal class ResourcesCosts
    {
        public string TimeType { get; set; }

        public int TotalTime { get; set; }

        public int RecordedTime { get; set; }

        public double Cost { get; set; }

        public double FixedCost { get; set; }

        public double VariableCost { get; set; }

        public string Rate { get; set; }

        public bool HasCycles { get; set; }

        public int NumberOfResources { get; set; }
    }
}
