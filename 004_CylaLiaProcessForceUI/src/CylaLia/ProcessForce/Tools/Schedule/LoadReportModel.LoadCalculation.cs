/*
 * Computes working-time figures for the load report and writes its total row. A scheduled interval
 * is clipped to a report period, and the resource calendar is walked day by day to sum the working
 * spans inside that range, optionally scaled by a rate. The total row is split into a value row,
 * holding summed versus available hours, and a separate styling row whose cell colors shade from
 * green through white to red by average load. Two helpers move a date to the Monday or Sunday of
 * its week.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.Scheduling.Model;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
namespace CylaLia.ProcessForce.Tools.Schedule
{
    public partial class LoadReportModel
    {
        /// <summary>
        /// Appends one entry to each XML list: row carries the cell values and rowXml the styling
        /// for the same position. Both are filled in one pass over totalList, so each value cell
        /// and its color cell follow the same enumeration order.
        /// </summary>
        private void AddTotalRow(XElement rows, XElement rowsXml, int position, Dictionary<string, ResourceGroupTotalElem> totalList)
        {
            var rowXml = new XElement("Row", new XAttribute("rowNum", position), new XAttribute("backColor", ColorTranslator.ToWin32(Color.FromArgb(231, 231, 231))));
            var cellsXml = new XElement("Cells");
            rowXml.Add(cellsXml);
            var row = new XElement("Row");
            row.Add(new XElement("Cell", new XElement("ColumnUid", "Key"), new XElement("Value", "Total:")));
            row.Add(new XElement("Cell", new XElement("ColumnUid", "RscCode"), new XElement("Value", String.Empty)));
            row.Add(new XElement("Cell", new XElement("ColumnUid", "RscName"), new XElement("Value", String.Empty)));
            row.Add(new XElement("Cell", new XElement("ColumnUid", "RscGrp"), new XElement("Value", String.Empty)));
            row.Add(new XElement("Cell", new XElement("ColumnUid", "RscGrpName"), new XElement("Value", String.Empty)));
            row.Add(new XElement("Cell", new XElement("ColumnUid", "RscType"), new XElement("Value", String.Empty)));
            var index = 0;
            foreach (var elem in totalList)
            {
                // Hours use Floor(TotalHours), so whole days roll into the hour figure, and
                // minutes are not zero-padded: 1 day 2 h 5 min gives "26:5".
                row.Add(new XElement("Cell", new XElement("ColumnUid", elem.Key), new XElement("Value", String.Format("{0}:{1} / {2}:{3}", (int)Math.Floor(elem.Value.sumTimeSpan.TotalHours), elem.Value.sumTimeSpan.Minutes, (int)Math.Floor(elem.Value.availabilityTimeSpan.TotalHours), elem.Value.availabilityTimeSpan.Minutes))));
                Color c = Color.FromArgb(0, 0, 0);
                // Ratio divided by ElemCount is the shading value. It is clamped to 0..1, with NaN
                // treated as 0, which keeps every color channel below within 0–255.
                var ratioPersent = elem.Value.Ratio / elem.Value.ElemCount;
                if (double.IsNaN(ratioPersent) || ratioPersent < 0)
                {
                    ratioPersent = 0;
                }
                else if (ratioPersent > 1)
                {
                    ratioPersent = 1;
                }
                // The gradient runs 0 → (0,255,0) green, 0.5 → white, 1 → (255,0,0) red. For
                // example, 0.75 gives 255 - 0.5*255 = 127.5, truncated to 127, so the color is
                // (255,127,127).
                if (ratioPersent > 0.5)
                {
                    c = Color.FromArgb(255, (int)(255 - 2 * (ratioPersent - 0.5) * 255), (int)(255 - 2 * (ratioPersent - 0.5) * 255));
                }
                else
                {
                    c = Color.FromArgb((int)(ratioPersent * 2 * 255), 255, (int)(ratioPersent * 2 * 255));
                }
                // Styling cells are addressed by column number: the first total lands in column 7
                // and each following total in the next column.
                cellsXml.Add(new XElement("Cell", new XAttribute("colNum", 7 + index), new XAttribute("backColor", ColorTranslator.ToWin32(c))));
                index++;
            }

            rows.Add(row);
            rowsXml.Add(rowXml);
        }

        /// <summary>
        /// Returns the calendar working time of the part of currentInterval that lies inside
        /// [periodStart, periodEnd]. If the two do not overlap, it returns zero.
        /// </summary>
        private TimeSpan CalculateSumOfThisIntervalBetweenPeriodBorders(ResourceLoad rsc, DateTime periodStart, DateTime periodEnd, TimeInterval currentInterval)
        {
            double rate = 1;
            // A rate interval scales the result only when ConsiderNrOfResource is set; a rate of
            // 2, for instance, doubles the working time.
            if (currentInterval is TimeIntervalRate && this.inputSettings.ConsiderNrOfResource)
            {
                rate = (currentInterval as TimeIntervalRate).Rate;
            }
            // The four branches cover: the interval spans the whole period, lies inside it,
            // overlaps its start, or overlaps its end. An interval starting exactly at periodStart
            // and ending past periodEnd falls to the last branch, which still clips it to the full
            // period.
            if (currentInterval.FromDate < periodStart && currentInterval.ToDate > periodEnd)
            {
                return TimeSpan.FromTicks(CalculateTicksFromTimeSpanAndCalendar(periodStart, periodEnd, rsc.Calendar)).Multiply(rate);
            }
            else if (currentInterval.FromDate >= periodStart && currentInterval.ToDate <= periodEnd)
            {
                return TimeSpan.FromTicks(CalculateTicksFromTimeSpanAndCalendar(currentInterval.FromDate, currentInterval.ToDate, rsc.Calendar)).Multiply(rate);
            }
            else if (currentInterval.FromDate < periodStart && currentInterval.ToDate > periodStart)
            {
                return TimeSpan.FromTicks(CalculateTicksFromTimeSpanAndCalendar(periodStart, currentInterval.ToDate, rsc.Calendar)).Multiply(rate);
            }
            else if (currentInterval.FromDate < periodEnd && currentInterval.ToDate > periodEnd)
            {
                return TimeSpan.FromTicks(CalculateTicksFromTimeSpanAndCalendar(currentInterval.FromDate, periodEnd, rsc.Calendar)).Multiply(rate);
            }

            // Intervals that only touch a border, such as ToDate equal to periodStart, contribute
            // nothing.
            return TimeSpan.Zero;
        }

        /// <summary>
        /// Sums working ticks between start and end using the calendar. Example: with hours
        /// 8:00–16:00, Monday 10:00 to Tuesday 12:00 gives 6 h plus 4 h, so 10 h.
        /// </summary>
        private long CalculateTicksFromTimeSpanAndCalendar(DateTime start, DateTime end, ResourceCalendarLinq calendar)
        {
            long totalTicks = 0;
            // Counts calendar dates inclusively. If end falls on an earlier date than start, the
            // count is zero or less and the result is 0.
            var daysCount = (end.Date - start.Date).Days + 1;
            for (var i = 0; i < daysCount; i++)
            {
                // The time of day carried over from start is ignored; only the date and weekday of
                // this value are used.
                var currentCalculatingDay = start.AddDays(i);
                // A holiday skips the day entirely, even if an exception is defined for it.
                if (calendar.Holidays.Any(q => q.Date == currentCalculatingDay.Date))
                {
                    continue;
                }

                // Date-specific exception spans take precedence over the weekday's regular hours.
                // Days with neither contribute nothing.
                if (calendar.Exceptions.ContainsKey(currentCalculatingDay.Date))
                {
                    // On the first and last day, each span is trimmed to start's and end's time of
                    // day. An end at 00:00 therefore adds nothing for the end date.
                    if (currentCalculatingDay.Date == start.Date && currentCalculatingDay.Date == end.Date)
                    {
						totalTicks += calendar.Exceptions[currentCalculatingDay.Date].Where(q => q.Item2 > start.TimeOfDay && q.Item1 < end.TimeOfDay).Select(z => z.Item1 < start.TimeOfDay ? (z.Item2 > end.TimeOfDay ? new Tuple<TimeSpan, TimeSpan>(start.TimeOfDay, end.TimeOfDay) : new Tuple<TimeSpan, TimeSpan>(start.TimeOfDay, z.Item2)) : (z.Item2 > end.TimeOfDay ? new Tuple<TimeSpan, TimeSpan>(z.Item1, end.TimeOfDay) : z)).Sum(x => (x.Item2 - x.Item1).Ticks);
                    }
                    else if (currentCalculatingDay.Date == start.Date)
                    {
						totalTicks += calendar.Exceptions[currentCalculatingDay.Date].Where(q => q.Item2 > start.TimeOfDay).Select(z => z.Item1 < start.TimeOfDay ? new Tuple<TimeSpan, TimeSpan>(start.TimeOfDay, z.Item2) : z).Sum(x => (x.Item2 - x.Item1).Ticks);
                    }
                    else if (currentCalculatingDay.Date == end.Date)
                    {
						totalTicks += calendar.Exceptions[currentCalculatingDay.Date].Where(q => q.Item1 < end.TimeOfDay).Select(z => z.Item2 > end.TimeOfDay ? new Tuple<TimeSpan, TimeSpan>(z.Item1, end.TimeOfDay) : z).Sum(x => (x.Item2 - x.Item1).Ticks);
                    }
                    else
                    {
						totalTicks += calendar.Exceptions[currentCalculatingDay.Date].Sum(x => (x.Item2 - x.Item1).Ticks);
                    }
                }
                else if (calendar.WorkingHours.ContainsKey(currentCalculatingDay.DayOfWeek))
                {
                    // Same trimming as for exceptions, applied to the weekday's regular spans.
                    if (currentCalculatingDay.Date == start.Date && currentCalculatingDay.Date == end.Date)
                    {
						totalTicks += calendar.WorkingHours[currentCalculatingDay.DayOfWeek].Where(q => q.Item2 > start.TimeOfDay && q.Item1 < end.TimeOfDay).Select(z => z.Item1 < start.TimeOfDay ? (z.Item2 > end.TimeOfDay ? new Tuple<TimeSpan, TimeSpan>(start.TimeOfDay, end.TimeOfDay) : new Tuple<TimeSpan, TimeSpan>(start.TimeOfDay, z.Item2)) : (z.Item2 > end.TimeOfDay ? new Tuple<TimeSpan, TimeSpan>(z.Item1, end.TimeOfDay) : z)).Sum(x => (x.Item2 - x.Item1).Ticks);
                    }
                    else if (currentCalculatingDay.Date == start.Date)
                    {
						totalTicks += calendar.WorkingHours[currentCalculatingDay.DayOfWeek].Where(q => q.Item2 > start.TimeOfDay).Select(z => z.Item1 < start.TimeOfDay ? new Tuple<TimeSpan, TimeSpan>(start.TimeOfDay, z.Item2) : z).Sum(x => (x.Item2 - x.Item1).Ticks);
                    }
                    else if (currentCalculatingDay.Date == end.Date)
                    {
						totalTicks += calendar.WorkingHours[currentCalculatingDay.DayOfWeek].Where(q => q.Item1 < end.TimeOfDay).Select(z => z.Item2 > end.TimeOfDay ? new Tuple<TimeSpan, TimeSpan>(z.Item1, end.TimeOfDay) : z).Sum(x => (x.Item2 - x.Item1).Ticks);
                    }
                    else
                    {
						totalTicks += calendar.WorkingHours[currentCalculatingDay.DayOfWeek].Sum(x => (x.Item2 - x.Item1).Ticks);
                    }
                }
            }

            return totalTicks;
        }

		[Log]
        internal DateTime GetBeginningOfTheWeek(DateTime now)
        {
			// Weeks start on Monday. Sunday steps back 6 days, and other days step back by their
			// weekday number minus 1, so Wednesday (3) moves back 2 days. The time of day is kept.
			return now.DayOfWeek == DayOfWeek.Monday ? now : (now.DayOfWeek == DayOfWeek.Sunday ? now.AddDays(-6) : now.AddDays(1 - (int)now.DayOfWeek));
        }

		[Log]
		internal DateTime GetEndOfTheWeek(DateTime now)
        {
            // Adds 7 minus the weekday number, so Wednesday (3) moves forward 4 days to Sunday.
            // The time of day is kept rather than moved to the end of the day.
            return now.DayOfWeek == DayOfWeek.Sunday ? now : now.AddDays(7 - (int)now.DayOfWeek);
        }
	}
}
