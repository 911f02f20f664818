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

        /// <summary>The moment the effort starts when it is to end at the given moment (GetFinish backward).</summary>
        public DateTime? GetStart(DateTime finish, TimeSpan effort)
        {
            if (effort <= TimeSpan.Zero)
                return finish;
            TimeSpan left = effort;
            for (int i = 0; i < HorizonDays; i++)
            {
                DateTime day = finish.Date.AddDays(-i);
                foreach (var range in Enumerable.Reverse(CommonRanges(day)))
                {
                    DateTime to = day + range.EndTime > finish ? finish : day + range.EndTime;
                    DateTime from = day + range.StartTime;
                    if (to <= from)
                        continue;
                    if (to - from >= left)
                        return to - left;
                    left -= to - from;
                }
            }
            return null;
        }

        /// <summary>The first moment of common working time at or after the moment (backward: the last at or before it); null when none.</summary>
        public DateTime? GetWorkingMoment(DateTime at, bool forward)
        {
            for (int i = 0; i < HorizonDays; i++)
            {
                DateTime day = at.Date.AddDays(forward ? i : -i);
                var ranges = CommonRanges(day);
                foreach (var range in forward ? ranges : Enumerable.Reverse(ranges))
                {
                    DateTime from = day + range.StartTime;
                    DateTime to = day + range.EndTime;
                    if (forward && to > at)
                        return from > at ? from : at;
                    if (!forward && from < at)
                        return to < at ? to : at;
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
