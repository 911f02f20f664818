using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using DlhSoft.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources
{
    /// <summary>
    /// Working time of a resource, read from the calendar of the data package: the working hours of
    /// each week day (day code "MON" ... "SUN"), exceptions that replace a date's working hours, and
    /// holidays that take their time out. A calendar built from several calendars works only where
    /// all of them work (a task that needs a machine and its tools at once).
    /// </summary>
    public class Callendar
    {
        private readonly ECallendar _source;
        private readonly List<Callendar> _members;

        public Callendar(ECallendar source)
        {
            _source = source ?? new ECallendar();
            DayProvider = WorkingIntervals;
        }

        public Callendar(IEnumerable<Callendar> members)
        {
            _members = members.Where(p => p != null).ToList();
            DayProvider = CommonIntervals;
        }

        /// <summary>Gives the working intervals of a day, as the charts' schedules ask for them.</summary>
        public DayTimeIntervalsProvider DayProvider { get; private set; }

        /// <summary>Set when the calendar's exceptions were changed on the chart (saved back then).</summary>
        public bool Updated { get; set; }

        public string CalendarCode { get { return _source == null ? null : _source.CalendarCode; } }

        /// <summary>The exception intervals of the calendar.</summary>
        public List<ETimeInterval> Exceptions
        {
            get
            {
                if (_source == null)
                    return new List<ETimeInterval>();
                return _source.Exceptions ?? (_source.Exceptions = new List<ETimeInterval>());
            }
        }

        private IEnumerable<TimeInterval> WorkingIntervals(DateTime date)
        {
            var day = date.Date;
            var next = day.AddDays(1);
            List<TimeInterval> intervals;
            var exceptions = (_source.Exceptions ?? new List<ETimeInterval>()).Where(p => p.StartDate < next && p.EndDate > day).ToList();
            if (exceptions.Any())
            {
                intervals = exceptions.Select(p => new TimeInterval(p.StartDate < day ? day : p.StartDate, p.EndDate > next ? next : p.EndDate)).ToList();
            }
            else
            {
                var code = day.DayOfWeek.ToString().Substring(0, 3).ToUpperInvariant();
                intervals = (_source.WorkingHours ?? new List<ETimeInterval>())
                    .Where(p => p.Day != null && p.Day.Trim().ToUpperInvariant().StartsWith(code))
                    .Select(p => new TimeInterval(day + p.StartDate.TimeOfDay, p.EndDate.TimeOfDay > p.StartDate.TimeOfDay ? day + p.EndDate.TimeOfDay : next))
                    .ToList();
            }
            foreach (var holiday in (_source.Holidays ?? new List<ETimeInterval>()).Where(p => p.StartDate < next && p.EndDate > day))
            {
                intervals = intervals.SelectMany(p => Cut(p, holiday.StartDate, holiday.EndDate)).ToList();
            }
            return intervals.Where(p => p.Finish > p.Start).OrderBy(p => p.Start).ToList();
        }

        private IEnumerable<TimeInterval> CommonIntervals(DateTime date)
        {
            if (!_members.Any())
                return new TimeInterval[0];
            IEnumerable<TimeInterval> common = _members[0].DayProvider(date).ToList();
            foreach (var member in _members.Skip(1))
            {
                var other = member.DayProvider(date).ToList();
                common = common.SelectMany(a => other
                    .Select(b => new TimeInterval(a.Start > b.Start ? a.Start : b.Start, a.Finish < b.Finish ? a.Finish : b.Finish))
                    .Where(i => i.Finish > i.Start)).ToList();
            }
            return common.OrderBy(p => p.Start).ToList();
        }

        private static IEnumerable<TimeInterval> Cut(TimeInterval interval, DateTime from, DateTime to)
        {
            if (to <= interval.Start || from >= interval.Finish)
            {
                yield return interval;
                yield break;
            }
            if (from > interval.Start)
                yield return new TimeInterval(interval.Start, from);
            if (to < interval.Finish)
                yield return new TimeInterval(to, interval.Finish);
        }
    }
}
