/*
 * Turns the rows of a capacity calendar, which may overlap, into an ascending list of adjacent
 * time intervals, each carrying one availability value. The constructor reads every row to build
 * sorted maps of start instants and end instants, merges their keys into one timeline, and records
 * the latest end. GetSortedPeriods cuts the timeline between each pair of neighbouring instants,
 * asks CalculatePeriodAvailability for the lowest availability among the rows covering each piece,
 * and passes the pieces to CombineSortedPeriods, which joins neighbours of equal availability.
 * Assigning CapacityCalendar rebuilds every cached map in the constructor's order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal class CapacityCalendarSorter
    {
        /// <summary>
        /// Source rows, read through a shared cursor moved by SetCurrentLine, so each reading
        /// method leaves the cursor on the last row.
        /// </summary>
        private ICapacityCalendar capacityCalendar;
        /// <summary>
        /// Combined start instant mapped to the availability of the row starting there; when rows
        /// share an instant, the last row read wins, and the same holds for endDates.
        /// </summary>
        private SortedDictionary<DateTime, double> startDates;
        private SortedDictionary<DateTime, double> endDates;
        /// <summary>
        /// Union of start and end instants in ascending order, forming the timeline that
        /// GetSortedPeriods cuts into intervals.
        /// </summary>
        private SortedDictionary<DateTime, double> dates;

        private DateTime earliestStartDate;
        /// <summary>
        /// Largest end instant; GetSortedPeriods skips this key because no later key closes an
        /// interval from it.
        /// </summary>
        private DateTime latestEndDate;

        /// <summary>
        /// The steps must run in this order, since GetDates and the earliest and latest lookups
        /// read the maps built before them. At least one row needs a start date and one an end
        /// date, because First throws InvalidOperationException on an empty map.
        /// </summary>
        public CapacityCalendarSorter(ICapacityCalendar capacityCalendar)
        {
            this.capacityCalendar = capacityCalendar;
            startDates = GetStartDates();
            endDates = GetEndDates();
            dates = GetDates();
            earliestStartDate = GetEarliestStartDate();
            latestEndDate = GetLatestEndDate();
        }

        /// <summary>
        /// Keeps the date part of one value and only hour and minute of the other, so seconds in
        /// either input are dropped. The result is built directly from the Gregorian components,
        /// independent of the current culture.
        /// </summary>
        private DateTime CombineDate(DateTime date, DateTime time)
        {
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
        }

        private SortedDictionary<DateTime, double> GetStartDates()
        {
            var startDates = new SortedDictionary<DateTime, double>();
            for (int i = 0; i < capacityCalendar.Periods.Count; ++i)
            {
                capacityCalendar.Periods.SetCurrentLine(i);
                // Rows with an unset start date are skipped. Rows with the same combined start
                // instant share a single key, so overlapping periods may start together.
                if (capacityCalendar.Periods.U_StartDate != DateTime.MinValue)
                {
                    startDates[CombineDate(capacityCalendar.Periods.U_StartDate, capacityCalendar.Periods.U_StartTime)] =
                        Convert.ToDouble(capacityCalendar.Periods.U_Availability, CultureInfo.InvariantCulture);
                }
            }
            return startDates;
        }
        private SortedDictionary<DateTime, double> GetEndDates()
        {
            var endDates = new SortedDictionary<DateTime, double>();
            for (int i = 0; i < capacityCalendar.Periods.Count; ++i)
            {
                capacityCalendar.Periods.SetCurrentLine(i);
                // Rows with the same combined end instant share a single key too, so overlapping
                // periods may end together.
                if (capacityCalendar.Periods.U_EndDate != DateTime.MinValue)
                {
                    endDates[CombineDate(capacityCalendar.Periods.U_EndDate, capacityCalendar.Periods.U_EndTime)] =
                        Convert.ToDouble(capacityCalendar.Periods.U_Availability, CultureInfo.InvariantCulture);
                }
            }
            return endDates;
        }
        /// <summary>
        /// A shared instant keeps the value from startDates, because the start loop runs first and
        /// the end loop only adds missing keys. Example: rows 08:00–12:00 at 100 and 12:00–16:00 at
        /// 50 give 08:00→100, 12:00→50, 16:00→50.
        /// </summary>
        private SortedDictionary<DateTime , double> GetDates()
        {
            var unsortedDates = new SortedDictionary<DateTime, double>();

            foreach (var date in startDates.Keys)
            {
                if (!unsortedDates.Keys.Contains(date))
                {
                    unsortedDates.Add(
                        date,
                        startDates[date]
                    );
                }
            }
            foreach (var date in endDates.Keys)
            {
                if (!unsortedDates.Keys.Contains(date))
                {
                    unsortedDates.Add(
                        date,
                        endDates[date]
                    );
                }
            }

            return unsortedDates;
        }
        private DateTime GetEarliestStartDate()
        {
            DateTime earliestStartDate = startDates.Keys.First();
            foreach (var date in startDates.Keys)
            {
                if (date < earliestStartDate)
                {
                    earliestStartDate = date;
                }
            }
            return earliestStartDate;
        }
        private DateTime GetLatestEndDate()
        {
            DateTime latestEndDate = endDates.Keys.First();
            foreach (var date in endDates.Keys)
            {
                if (date > latestEndDate)
                {
                    latestEndDate = date;
                }
            }
            return latestEndDate;
        }

        /// <summary>
        /// From each interval not yet absorbed, scans forward and stretches its EndDate over each
        /// following interval with the same availability that starts exactly where the current one
        /// ends, marking those as absorbed; the scan stops at the first different availability.
        /// Input objects are modified in place and reused in the result.
        /// </summary>
        List<CapacityCalendarPeriod> CombineSortedPeriods(List<CapacityCalendarPeriod> sortedPeriods)
        {
            // One flag per input interval; true means the interval was already emitted or merged
            // into an earlier one, so it must not start a new result entry.
            var periodInspectionStatus = new List<bool>();
            for (int i = 0; i < sortedPeriods.Count; i++)
            {
                periodInspectionStatus.Add(
                    false
                );
            }

            var combinedSortedPeriods = new List<CapacityCalendarPeriod>();
            for (int i = 0; i < sortedPeriods.Count; i++)
            {
                if (!periodInspectionStatus[i])
                {
                    var current = sortedPeriods[i];
                    periodInspectionStatus[i] = true;

                    if (i != sortedPeriods.Count - 1)
                    {
                        for (int j = i + 1; j < sortedPeriods.Count; j++)
                        {
                            var next = sortedPeriods[j];
                            if (current.Availability != next.Availability)
                            {
                                break;
                            }
                            if (current.EndDate == next.StartDate)
                            {
                                current.EndDate = next.EndDate;
                                periodInspectionStatus[j] = true;
                            }
                        }
                    }
                    combinedSortedPeriods.Add(current);
                }
            }

            return combinedSortedPeriods;
        }
        /// <summary>
        /// Collects every row whose combined start and end enclose the whole interval and returns
        /// the lowest availability among them. An interval covered by no row, such as a gap between
        /// rows, gets 0.
        /// </summary>
        double CalculatePeriodAvailability(DateTime startDate, DateTime endDate)
        {
            var availablePeriods = new List<CapacityCalendarPeriod>();
            for (int i = 0; i < capacityCalendar.Periods.Count; i++)
            {
                capacityCalendar.Periods.SetCurrentLine(i);
                var periodStartDate = CombineDate(capacityCalendar.Periods.U_StartDate, capacityCalendar.Periods.U_StartTime);
                var periodEndDate = CombineDate(capacityCalendar.Periods.U_EndDate, capacityCalendar.Periods.U_EndTime);

                if (periodStartDate <= startDate && endDate <= periodEndDate)
                {
                    availablePeriods.Add(new CapacityCalendarPeriod(
                        capacityCalendar.Periods.U_StartDate,
                        capacityCalendar.Periods.U_EndDate,
                        capacityCalendar.Periods.U_Availability
                    ));
                }
            }

            if (availablePeriods.Count == 0)
            {
                return 0.0;
            }
            // Starting the minimum at 100 caps the result: rows at 100 and 50 covering the
            // interval give 50, while a single row at 120 gives 100.
            double periodAvailability = 100.0;
            for (int i = 0; i < availablePeriods.Count; i++)
            {
                if (availablePeriods[i].Availability < periodAvailability)
                {
                    periodAvailability = availablePeriods[i].Availability;
                }
            }
            return periodAvailability;
        }

        /// <summary>
        /// Metoda umożliwia uzyskanie posortowanej w porządku rosnącym listy przedziałów czasowych z wyszczególnioną dostępnością obiektu
        /// </summary>
        /// <remarks>
        /// Sortowanie przedziałów w porządku rosnącym wynika z ciągłości czasu. Aby poprawnie określić przedziały, generic SortedDictionary nie wystarczył, gdyż 
        /// każda pojedyncza wartość była sortowana rosnąco, nie tworząc przedziałów odpowiednich dla czasu.
        /// </remarks>
        /// <seealso cref="CapacityCalendarPeriod"/>
        /// <returns>Lista posortowanych przedziałów</returns>
        [Log]
        public List<CapacityCalendarPeriod> GetSortedPeriods()
        {
            // Example with rows 08:00–12:00 at 100 and 10:00–16:00 at 50: keys 08, 10, 12 and 16
            // yield 08–10 at 100, 10–12 at min(100, 50) = 50 and 12–16 at 50; merging then leaves
            // 08–10 at 100 and 10–16 at 50.
            var unsortedPeriods = new List<CapacityCalendarPeriod>();
            for (int i = 0; i < dates.Count; i++)
            {
                // Every key other than latestEndDate pairs with the key after it, so the intervals
                // are adjacent and together cover the timeline.
                if (dates.ElementAt(i).Key != latestEndDate)
                {
                    DateTime currentDate = dates.ElementAt(i).Key;
                    DateTime nextDate = dates.ElementAt(i + 1).Key;
                    double periodAvailability = CalculatePeriodAvailability(currentDate, nextDate);
                    unsortedPeriods.Add(new CapacityCalendarPeriod(
                        currentDate,
                        nextDate,
                        periodAvailability
                    ));
                }
            }
            var sortedPeriods = CombineSortedPeriods(unsortedPeriods);

            return sortedPeriods;
        }

        /// <summary>
        /// The setter swaps the calendar and rebuilds every cache in the constructor's order, so
        /// later GetSortedPeriods calls see the new rows; the new calendar has the same non-empty
        /// requirement.
        /// </summary>
        public ICapacityCalendar CapacityCalendar
        {
            get
            {
                return capacityCalendar;
            }
            set
            {
                capacityCalendar = value;
                startDates.Clear();
                endDates.Clear();
                dates.Clear();
                earliestStartDate = DateTime.MinValue;
                latestEndDate = DateTime.MinValue;

                startDates = GetStartDates();
                endDates = GetEndDates();
                dates = GetDates();
                earliestStartDate = GetEarliestStartDate();
                latestEndDate = GetLatestEndDate();
            }
        }
    }

    /// <summary>
    /// Settable interval with an availability; CombineSortedPeriods relies on the EndDate setter to
    /// stretch an interval in place.
    /// </summary>
    internal class CapacityCalendarPeriod
    {
        DateTime startDate;
        DateTime endDate;
        double availability;

        public CapacityCalendarPeriod(DateTime startDate, DateTime endDate, double availability)
        {
            this.startDate = startDate;
            this.endDate = endDate;
            this.availability = availability;
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }
        public double Availability
        {
            get { return availability; }
            set { availability = value; }
        }
    }
}
