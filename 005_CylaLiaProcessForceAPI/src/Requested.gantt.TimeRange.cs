using System;

namespace CylaLia.ProcessForce
{
    public partial class TimeRange
    {
        /// <summary>Whether the time lies in the range, both ends included (the calendar views pick a boundary's row by the order they ask in).</summary>
        public bool CheckTimeBetweenRange(TimeSpan time)
        {
            return StartTime <= time && time <= EndTime;
        }
    }
}
