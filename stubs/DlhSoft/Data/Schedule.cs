// Stand-in for the DlhSoft WPF Gantt data library (DlhSoft.Windows.Data): working-time intervals and
// the schedule (calendar) that computes finish, start and effort over working time, as the add-on
// calls them. A schedule asks its day provider for the working intervals of each day.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DlhSoft.Windows.Data
{
    public partial struct TimeInterval
    {
        public TimeInterval(DateTime start, DateTime finish)
        {
            Start = start;
            Finish = finish;
        }

        public DateTime Start { get; set; }

        public DateTime Finish { get; set; }

        public TimeSpan Duration
        {
            get { return Finish - Start; }
        }
    }

    public partial class TimeIntervalCollection : List<TimeInterval>
    {
        public TimeIntervalCollection()
        {
        }

        public TimeIntervalCollection(IEnumerable<TimeInterval> intervals)
            : base(intervals)
        {
        }

        /// <summary>The intervals by start, earliest first.</summary>
        public IEnumerable<TimeInterval> Ascending
        {
            get { return this.OrderBy(i => i.Start); }
        }

        /// <summary>The intervals by finish, latest first.</summary>
        public IEnumerable<TimeInterval> Descending
        {
            get { return this.OrderByDescending(i => i.Finish); }
        }

        /// <summary>The earliest start (DateTime.MinValue when empty).</summary>
        public DateTime Start
        {
            get { return Count == 0 ? DateTime.MinValue : this.Min(i => i.Start); }
        }

        /// <summary>The latest finish (DateTime.MinValue when empty).</summary>
        public DateTime Finish
        {
            get { return Count == 0 ? DateTime.MinValue : this.Max(i => i.Finish); }
        }
    }

    /// <summary>Gives the working intervals of one day (date part only is meaningful).</summary>
    public delegate IEnumerable<TimeInterval> DayTimeIntervalsProvider(DateTime date);

    public partial class Schedule
    {
        // A day with no working interval is skipped; the search gives up after this many days.
        private const int MaxDaysSearched = 3660;

        public Schedule(string name, DayTimeIntervalsProvider dayProvider)
        {
            Name = name;
            DayProvider = dayProvider;
        }

        public string Name { get; set; }

        public DayTimeIntervalsProvider DayProvider { get; private set; }

        /// <summary>Every hour of every day works.</summary>
        public static Schedule Continuous { get; } = new Schedule("Continuous",
            d => new[] { new TimeInterval(d.Date, NextDay(d)) });

        /// <summary>Monday to Friday, 08:00 to 16:00.</summary>
        public static Schedule Standard { get; } = new Schedule("Standard",
            d => d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday
                ? new TimeInterval[0]
                : new[] { new TimeInterval(d.Date.AddHours(8), d.Date.AddHours(16)) });

        /// <summary>Midnight after the date (DateTime.MaxValue for the last day).</summary>
        private static DateTime NextDay(DateTime date)
        {
            return date.Date == DateTime.MaxValue.Date ? DateTime.MaxValue : date.Date.AddDays(1);
        }

        private IEnumerable<TimeInterval> Day(DateTime date)
        {
            var day = date.Date;
            var next = NextDay(day);
            return (DayProvider(day) ?? Enumerable.Empty<TimeInterval>())
                .Select(i => new TimeInterval(i.Start < day ? day : i.Start, i.Finish > next ? next : i.Finish))
                .Where(i => i.Finish > i.Start)
                .OrderBy(i => i.Start);
        }

        /// <summary>Working intervals from start on, cut where their effort sums to the given effort.</summary>
        public TimeIntervalCollection GetNextWorkTimeIntervals(DateTime start, TimeSpan effort)
        {
            return GetNextWorkTimeIntervals(start, effort, true);
        }

        /// <summary>Working intervals from start on, cut where their effort sums to the given effort;
        /// with includeEmpty and no effort left, the working time at start is given as an empty interval.</summary>
        public TimeIntervalCollection GetNextWorkTimeIntervals(DateTime start, TimeSpan effort, bool includeEmpty)
        {
            var result = new TimeIntervalCollection();
            var left = effort;
            if (left <= TimeSpan.Zero)
            {
                if (includeEmpty)
                {
                    var at = GetNextWorkTime(start);
                    result.Add(new TimeInterval(at, at));
                }
                return result;
            }
            var date = start.Date;
            for (int d = 0; d < MaxDaysSearched && left > TimeSpan.Zero && date < DateTime.MaxValue; d++, date = NextDay(date))
            {
                foreach (var interval in Day(date))
                {
                    if (interval.Finish <= start)
                        continue;
                    var s = interval.Start < start ? start : interval.Start;
                    var length = interval.Finish - s;
                    if (length >= left)
                    {
                        result.Add(new TimeInterval(s, s + left));
                        left = TimeSpan.Zero;
                        break;
                    }
                    result.Add(new TimeInterval(s, interval.Finish));
                    left -= length;
                }
            }
            return result;
        }

        /// <summary>Working intervals before finish, latest first, cut where their effort sums to the given effort.</summary>
        public IEnumerable<TimeInterval> GetPreviousWorkTimeIntervals(DateTime finish, TimeSpan effort)
        {
            var result = new List<TimeInterval>();
            var left = effort;
            var date = finish.Date;
            for (int d = 0; d < MaxDaysSearched && left > TimeSpan.Zero; d++, date = date == DateTime.MinValue ? date : date.AddDays(-1))
            {
                foreach (var interval in Day(date).Reverse())
                {
                    if (interval.Start >= finish)
                        continue;
                    var f = interval.Finish > finish ? finish : interval.Finish;
                    var length = f - interval.Start;
                    if (length >= left)
                    {
                        result.Add(new TimeInterval(f - left, f));
                        left = TimeSpan.Zero;
                        break;
                    }
                    result.Add(new TimeInterval(interval.Start, f));
                    left -= length;
                }
            }
            return result;
        }

        /// <summary>The first working moment at or after the given time.</summary>
        public DateTime GetNextWorkTime(DateTime dateTime)
        {
            var date = dateTime.Date;
            for (int d = 0; d < MaxDaysSearched && date < DateTime.MaxValue; d++, date = NextDay(date))
            {
                foreach (var interval in Day(date))
                {
                    if (interval.Finish > dateTime)
                        return interval.Start > dateTime ? interval.Start : dateTime;
                }
            }
            return dateTime;
        }

        /// <summary>The last working moment at or before the given time.</summary>
        public DateTime GetPreviousWorkTime(DateTime dateTime)
        {
            var date = dateTime.Date;
            for (int d = 0; d < MaxDaysSearched; d++, date = date == DateTime.MinValue ? date : date.AddDays(-1))
            {
                foreach (var interval in Day(date).Reverse())
                {
                    if (interval.Start < dateTime)
                        return interval.Finish < dateTime ? interval.Finish : dateTime;
                }
                if (date == DateTime.MinValue)
                    break;
            }
            return dateTime;
        }

        /// <summary>The time at which the given working effort, begun at start, is done.</summary>
        public DateTime GetFinish(DateTime start, TimeSpan effort)
        {
            if (effort < TimeSpan.Zero)
                return GetStart(start, effort.Negate());
            if (effort == TimeSpan.Zero)
                return start;
            var intervals = GetNextWorkTimeIntervals(start, effort, false).ToList();
            return intervals.Count == 0 ? start : intervals[intervals.Count - 1].Finish;
        }

        /// <summary>The time at which the given working effort must begin to be done at finish.</summary>
        public DateTime GetStart(DateTime finish, TimeSpan effort)
        {
            if (effort < TimeSpan.Zero)
                return GetFinish(finish, effort.Negate());
            if (effort == TimeSpan.Zero)
                return finish;
            var intervals = GetPreviousWorkTimeIntervals(finish, effort).ToList();
            return intervals.Count == 0 ? finish : intervals[intervals.Count - 1].Start;
        }

        /// <summary>The working time between start and finish.</summary>
        public TimeSpan GetEffort(DateTime start, DateTime finish)
        {
            if (finish <= start)
                return TimeSpan.Zero;
            var effort = TimeSpan.Zero;
            var lastDay = finish.Date;
            for (var date = start.Date; date <= lastDay; date = date.AddDays(1))
            {
                foreach (var interval in Day(date))
                {
                    var s = interval.Start < start ? start : interval.Start;
                    var f = interval.Finish > finish ? finish : interval.Finish;
                    if (f > s)
                        effort += f - s;
                }
                if (date == DateTime.MaxValue.Date)
                    break;
            }
            return effort;
        }
    }
}

namespace DlhSoft.Windows.Data
{
    /// <summary>Date bounds of the library: MinValue stands for "no date".</summary>
    public static partial class Date
    {
        public static DateTime MinValue
        {
            get { return DateTime.MinValue; }
        }
    }
}
