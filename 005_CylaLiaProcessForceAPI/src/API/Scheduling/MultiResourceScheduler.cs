using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Scheduling
{
    /// <summary>
    /// Places work on the time the resources all work (their calendars' common working time):
    /// the load report's tools, whose setup and run follow the operation's start (written from its callers).
    /// </summary>
    public class MultiResourceScheduler
    {
        // a judgement: work the calendars cannot place within ten years has no finish
        private const int HorizonDays = 3660;
        private readonly List<ResourceWorkingTime> calendars;

        public MultiResourceScheduler(string token, List<string> resourceCodes)
        {
            calendars = resourceCodes.Select(code => new ResourceWorkingTime(token, code)).ToList();
        }

        /// <summary>
        /// The moment the effort ends when it starts at the given moment and runs only in the common
        /// working time; the start itself for no effort; null when the calendars leave no time for it.
        /// </summary>
        public DateTime? GetFinish(DateTime start, TimeSpan effort)
        {
            if (effort <= TimeSpan.Zero)
                return start;
            TimeSpan left = effort;
            for (int i = 0; i < HorizonDays; i++)
            {
                DateTime day = start.Date.AddDays(i);
                foreach (var range in CommonRanges(day))
                {
                    DateTime from = day + range.StartTime < start ? start : day + range.StartTime;
                    DateTime to = day + range.EndTime;
                    if (to <= from)
                        continue;
                    if (to - from >= left)
                        return from + left;
                    left -= to - from;
                }
            }
            return null;
        }

        private List<TimeRange> CommonRanges(DateTime day)
        {
            List<TimeRange> common = null;
            foreach (var calendar in calendars)
            {
                var ranges = calendar.Ranges(day);
                common = common == null ? ranges : common.SelectMany(a => ranges
                        .Where(b => b.StartTime < a.EndTime && a.StartTime < b.EndTime)
                        .Select(b => new TimeRange(a.StartTime > b.StartTime ? a.StartTime : b.StartTime, a.EndTime < b.EndTime ? a.EndTime : b.EndTime)))
                    .OrderBy(r => r.StartTime).ToList();
            }
            return common ?? new List<TimeRange>();
        }
    }
}
