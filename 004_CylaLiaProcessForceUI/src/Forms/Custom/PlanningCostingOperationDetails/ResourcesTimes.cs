/*
 * Holds one row of resource time data as settable properties with no logic: planned and recorded
 * start and end, each split into a date and an int time, plus total and recorded time, rate,
 * cycles flag and resource count.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails
{
    using System;

    internal class ResourcesTimes
    {
        public string TimeType { get; set; }

        public int TotalTime { get; set; }

        public int RecordedTime { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime RecorderStartDate { get; set; }

        /// <summary>
        /// Start and end times are int values kept apart from their DateTime dates, so a caller
        /// must combine each pair itself.
        /// </summary>
        public int StartTime { get; set; }

        public int RecordetStartTime { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime RecorderdEndDate { get; set; }

        public int EndTime { get; set; }

        public int RecordedEndTime { get; set; }

        public string Rate { get; set; }

        public bool HasCycles { get; set; }

        public int NumerOfResources { get; set; }
    }
}
