/*
 * Produces the non-working gaps inside a task's span. values[0] switches the display on. When it
 * is off, an empty collection is returned, and when values are unset, null is returned. Otherwise,
 * the work intervals covering the task's effort from its start are taken from a resource schedule,
 * and the spaces between consecutive intervals become the result.
 */
using DlhSoft.Windows.Data;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class DisplayNotWorkingIntervalsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!ConverterHelper.AreValuesSet(values))
                return null;
            if (!(bool)values[0])
                return new TimeIntervalCollection();
            var assigments = (ReadOnlyAssignmentCollection)values[1];
            var start = (DateTime)values[2];
            var finish = (DateTime)values[3];
            var effort = (TimeSpan)values[4];
            // Uses the schedule of the first assignment's resource; a task with no assignments
            // gets no non-working intervals.
            if (assigments.Count == 0)
                return new TimeIntervalCollection();
            var workintervals = assigments[0].Resource.Schedule.GetNextWorkTimeIntervals(start, effort, false);

            return BuildNotWorkingDays(workintervals, start, finish);


        }

        private TimeIntervalCollection BuildNotWorkingDays(IEnumerable<TimeInterval> collection, DateTime start, DateTime end)
        {
            var result = new TimeIntervalCollection();
            // last marks the end of the time covered so far, starting at the task start. A gap is
            // recorded only when the next interval begins after it; for example, intervals 08–12
            // and 13–17 from a start of 08:00 give the single gap 12–13.
            var last = start;
            foreach (var item in collection)
            {
                if (item.Start == last)
                    last = item.Finish;
                else if (item.Start > last)
                {
                    result.Add(new TimeInterval(last, item.Start));
                    last = item.Finish;
                }
                else
                    last = item.Finish;
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
