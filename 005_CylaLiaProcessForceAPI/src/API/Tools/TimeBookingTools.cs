using System;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;

namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>Time booking helpers of the time recording screens.</summary>
    public static class TimeBookingTools
    {
        /// <summary>Reads a duration typed as hours[:minutes[:seconds]] (hours may pass 24, e.g. 26:30), as the
        /// maintenance order tools read one; false when the text is not such a duration.</summary>
        public static bool ConvertStringToTimeSpan(string text, out TimeSpan? value)
        {
            value = null;
            return MaintenanceOrderTools.ConvertStringAsTimeSpan(text, ref value);
        }
    }
}
