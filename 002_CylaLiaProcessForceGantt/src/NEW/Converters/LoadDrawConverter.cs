/*
 * Turns the tasks assigned to one resource into a stepped polyline of its load over time. Convert
 * reads three heights, the time band, the resource and a time range from the bound values. It
 * picks the non-historical tasks that touch the range and passes them, ordered by start, to
 * BuildLine. BuildLine makes start and finish events and sorts them with Info's ordering. It then
 * walks them through an Under, Normal, Over state machine and emits a vertical step at each change
 * of level. Any exception yields an empty PointCollection instead of a line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;

using CylaLia.ProcessForce.Gantt.NEW.Validators;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    /// <summary>
    /// Start and end pair ordered by CompareTimes.
    /// </summary>
    class Times
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
    public class LoadDrawConverter : IMultiValueConverter
    {
        /// <summary>
        /// Orders by Start alone and ignores End, so two values with equal starts compare as 0.
        /// </summary>
        internal static int CompareTimes(Times a, Times b)
        {
            return a.Start.CompareTo(b.Start);
        }
        /// <summary>
        /// Expects values 0 to 6 as band collection, resource, range start, range end, and the
        /// normal, over and under heights, in that order. The dates and heights are unboxed, so a
        /// missing or differently typed value throws and falls to the catch.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          
            try
            {
                double standardLine = (double)values[4];
                double over = (double)values[5];
                double under = (double)values[6];

                TimeIntervalBandCollection bandsCollection = values[0] as TimeIntervalBandCollection;
                Resource resource = values[1] as Resource;
                // The bound resource's Item supplies the InfiniteResource flag that BuildLine uses
                // to cap the level at Normal.
                var item = resource.Item as Data.Gantt.Resources.Resource;
                DateTime TWorkStartTime = (DateTime)values[2];
                DateTime TWorkEndTime = (DateTime)values[3];
                var schedule = resource.Schedule ?? Schedule.Continuous;

                // With no assignments the result is still a line: the two opening points at x 0
                // and a closing point on the under height at the range end.
                if (resource.Assignments == null)
                {
                    return BuildLine(new Task[0], standardLine, over, under, bandsCollection, TWorkStartTime, TWorkEndTime, item.InfiniteResource);
                }
                // Historical tasks are skipped. A task counts if its start or its finish falls
                // inside the range, or the range start falls inside the task, with milliseconds
                // dropped on both sides and both ends inclusive.
                var array = resource.Assignments.Select(k => k.ParentTask).Where(u => !(u.Item as Data.Gantt.Tasks.TaskItem).HistoricalData
                    && (Between(u.Start, TWorkStartTime, TWorkEndTime) || Between(u.Finish, TWorkStartTime, TWorkEndTime) || Between(TWorkStartTime, u.Start, u.Finish))
                ).OrderBy(p => p.Start).ToArray();

                return BuildLine(array, standardLine, over, under, bandsCollection, TWorkStartTime, TWorkEndTime, item.InfiniteResource);
            }
            catch
            {
                // Any failure, including a null resource or a null item, gives an empty point
                // collection.
                return new PointCollection();
            }
        }
        /// <summary>
        /// True when some event in the list has exactly this date, compared without rounding.
        /// </summary>
        public bool HasDate(List<Info> lst, DateTime date)
        {
            return lst.Any(p => p.Date == date);
        }

        private PointCollection BuildLine(Task[] array, double normal, double over, double under, TimeIntervalBandCollection band, DateTime start, DateTime end, bool IsInfiniteResource)
        {
            try
            {
                PointCollection collection = new PointCollection();
                List<Info> dates = new List<Info>();

                foreach (var x in array)
                {
                    // Milliseconds are dropped before the comparison below, so a zero-length task,
                    // or one whose ends fall in the same second, is skipped.
                    DateTime timeStart = RoundToMinutes(x.Start);
                    DateTime timeEnd = RoundToMinutes(x.Finish);
                    if (timeEnd == timeStart)
                    {
                        continue;
                    }

                    dates.Add(new Info { Date = timeStart, Finish = false });
                    dates.Add(new Info { Date = timeEnd, Finish = true });
                }
                // Info.CompareTo sorts by date and puts finish events before start events at the
                // same date. So a task ending exactly when another starts first lowers the level
                // and then raises it again.
                dates.Sort();

                // The line opens with a vertical segment at x 0 from the over height down to the
                // under height.
                collection.Add(new Point(0, over));
                collection.Add(new Point(0, under));

                // value is the height of the previous point; it starts at under, matching the last
                // opening point.
                double value = under;
                Position pos = Position.Under;
                // dodane counts the tasks open before the current event is applied.
                int dodane = 0;
                foreach (var d in dates)
                {
                    bool added = false;
                    double newHeight = 0;
                    if (!d.Finish)
                    {
                        // A start raises Under to Normal, and Normal to Over, or keeps Normal for
                        // an infinite resource; Over has no case and stays Over.
                        switch (pos)
                        {
                            case Position.Under:
                                pos = Position.Normal;
                                break;
                            case Position.Normal:
                                if (IsInfiniteResource)
                                {
                                    pos = Position.Normal;
                                }
                                else
                                {
                                    pos = Position.Over;
                                }
                                break;
                        }
                        dodane++;
                    }
                    else
                    {
                        // A finish leaves Under unchanged. From Normal it drops to Under unless
                        // the resource is infinite and more than one task was open. From Over it
                        // uses the open count before this finish: 2 gives Normal, 1 gives Under,
                        // more stays Over. Example: tasks 8–12 and 10–14 on a finite resource go
                        // Normal at 8, Over at 10, Normal at 12 and Under at 14.
                        switch (pos)
                        {
                            case Position.Under:
                                break;
                            case Position.Normal:
                                if (dodane > 1 & IsInfiniteResource)
                                {
                                    pos = Position.Normal;
                                }
                                else
                                {

                                    pos = Position.Under;
                                }

                                break;
                            case Position.Over:
                                if (dodane == 2)
                                {
                                    pos = Position.Normal;
                                }
                                else if (dodane == 1)
                                {
                                    pos = Position.Under;
                                }
                                else
                                {
                                    pos = Position.Over;
                                }
                                break;
                        }
                        dodane--;
                    }
                    switch (pos)
                    {
                        case Position.Under:
                            newHeight = under;
                            break;
                        case Position.Normal:
                            newHeight = normal;
                            break;
                        case Position.Over:
                            newHeight = over;
                            break;
                        default:
                            break;
                    }
                    if (!added)
                    {
                        // At an unchanged level, a single point at the event's x continues the
                        // flat segment.
                        if (newHeight == value)
                        {
                            collection.Add(new Point(band.GetPosition(d.Date, false), newHeight));
                        }
                        else
                        {
                            // A level change draws a vertical step: one point at the old height
                            // and one at the new, both at the event's x.
                            double pos1 = band.GetPosition(d.Date, false);
                            Point pkt1 = new Point(pos1, value);
                            Point pkt2 = new Point(pos1, newHeight);

                            // If the reverse step at this x is already there, both points are
                            // removed so the line stays flat. Example: tasks 8–10 and 10–12 add
                            // (x10, normal) and (x10, under) at the finish. The start at 10 then
                            // finds both and removes them, leaving one normal segment from 8 to
                            // 12.
                            if (collection.Any(p => p.X == pkt1.X && p.Y == pkt1.Y) && collection.Any(p => p.X == pkt2.X && p.Y == pkt2.Y))
                            {
                                collection.Remove(pkt1);
                                collection.Remove(pkt2);
                            }
                            else
                            {
                                collection.Add(new Point(pos1, value));
                                collection.Add(new Point(pos1, newHeight));
                            }

                        }
                    }
                    value = newHeight;
                }
                // The line always closes at the range end's x on the under height, whatever level
                // the last event left.
                collection.Add(new Point(band.GetPosition(end, false), under));
                return collection;
            }
            catch (Exception ex)
            {
                return new PointCollection();
            }

        }
        /// <summary>
        /// Inclusive at both ends after dropping milliseconds from all three values. For example,
        /// 11:00:00.500 counts as inside a range ending at 11:00:00.
        /// </summary>
        public bool Between(DateTime _current, DateTime _startTime, DateTime _endTime)
        {
            DateTime startTime = RoundToMinutes(_startTime);
            DateTime endTime = RoundToMinutes(_endTime);
            DateTime current = RoundToMinutes(_current);
            return startTime <= current && current <= endTime;
        }

        /// <summary>
        /// Only the milliseconds are dropped and whole seconds are kept, so 10:15:30.250 becomes
        /// 10:15:30. A value whose Millisecond is 0 is returned as is, keeping smaller ticks and
        /// its Kind; a rebuilt value has Kind Unspecified.
        /// </summary>
        public DateTime RoundToMinutes(DateTime date)
        {
            if (date.Millisecond == 0)
            {
                return date;
            }
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
        }
        /// <summary>
        /// Strict at both ends and without rounding, unlike Between.
        /// </summary>
        public bool Within(DateTime current, DateTime startTime, DateTime endTime)
        {
            return startTime < current && current < endTime;
        }



        /// <summary>
        /// Only the forward conversion is supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
        /// <summary>
        /// One start or finish event of a task, sortable through IComparable.
        /// </summary>
        public class Info : IComparable
        {
            public DateTime Date { get; set; }
            public bool Finish { get; set; }

            /// <summary>
            /// Orders by date; at equal dates a finish comes before a start, and two events of the
            /// same kind compare equal.
            /// </summary>
            public int CompareTo(object obj)
            {
                var a = obj as Info;
                int returnValue = Date.CompareTo(a.Date);
                if (returnValue == 0)
                {
                    if (Finish && !a.Finish)
                    {
                        return -1;
                    }
                    else if (a.Finish && !Finish)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }

                }
                else
                {
                    return returnValue;
                }
            }
        }
        /// <summary>
        /// Load level of the line; each maps to one of the three heights passed to BuildLine.
        /// </summary>
        public enum Position
        {
            Under, Normal, Over
        }
    }
}
