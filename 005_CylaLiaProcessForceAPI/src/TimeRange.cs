using System;

namespace CylaLia.ProcessForce
{
    /// <summary>
    /// A span of the day, from a start time to an end time: the working hours the calendars copy into
    /// dated exceptions, and the half-hour rows of the calendar views. Its callers (the calendar
    /// layout managers and the working days replicator) live in different CylaLia.ProcessForce
    /// namespaces and name it without a using.
    /// </summary>
    public partial class TimeRange
    {
        public TimeRange(TimeSpan startTime, TimeSpan endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public TimeSpan StartTime { get; private set; }

        public TimeSpan EndTime { get; private set; }
    }
}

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
