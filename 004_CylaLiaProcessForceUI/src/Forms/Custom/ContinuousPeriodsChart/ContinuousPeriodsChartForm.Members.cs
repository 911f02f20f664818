using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart
{
    partial class ContinuousPeriodsChartForm
    {
        // the field behind CapacityCalendarFormUids (chart form UID -> capacity calendar form UID), set in the static constructor
        private static Dictionary<string, string> capacityCalendarFormUids;
    }
}
