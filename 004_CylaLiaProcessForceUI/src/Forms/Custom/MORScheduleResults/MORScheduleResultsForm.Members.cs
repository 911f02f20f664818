using CylaLia.ProcessForce.Tools.Schedule;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    /// <summary>
    /// What the scheduling board's openers set before they open it and its column positions
    /// (written from its callers: the MOR selector, the manufacturing order, the sales order and the
    /// order recommendation set Mode and ResultsToLoad; the board's model reads the column indexes).
    /// </summary>
    public partial class MORScheduleResultsForm
    {
        public static Mode Mode;
        public static API.Scheduling.ScheduleResults ResultsToLoad;

        public partial class ColumnIndexes
        {
            public int Routing, series, PlandedDate, QtyColumnIndex, PlandedEndTime, Direction, RequiredDate, RequiredTime,
                DeliveryDate, DeliveryTime, OrgDelDaT, RecommendedStartDate, RecommendedStartTime, RecommendedEndDate, RecommendedEndTime;
        }
    }
}
