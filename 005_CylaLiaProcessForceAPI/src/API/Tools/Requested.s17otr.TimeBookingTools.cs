using System;

namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>Time booking helpers of the time recording screens.</summary>
    public static class TimeBookingTools
    {
        /// <summary>
        /// Reads a duration typed as hours[:minutes[:seconds]] (hours may pass 24, e.g. 26:30); false when the text
        /// is not such a duration.
        /// </summary>
        public static bool ConvertStringToTimeSpan(string text, out TimeSpan? value)
        {
            value = null;
            string[] parts = (text ?? string.Empty).Trim().Split(':');
            if (parts.Length > 3)
            {
                return false;
            }
            int[] numbers = new int[3];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i], out numbers[i]) || numbers[i] < 0 || (i > 0 && numbers[i] > 59))
                {
                    return false;
                }
            }
            value = new TimeSpan(numbers[0], numbers[1], numbers[2]);
            return true;
        }
    }
}
