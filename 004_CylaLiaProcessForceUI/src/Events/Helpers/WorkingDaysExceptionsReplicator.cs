/*
 * Copies a calendar's weekly working hours into dated working-hours exception lines, one line per
 * time range per day, from the company's current date up to a chosen end date. A constructor
 * checks its arguments and reads the source calendar's WorkingHours lines into a table of time
 * ranges keyed by weekday. That table is the only state the Replicate overloads read. Replicate
 * then walks each date, looks up its weekday, and writes each range as a new line in the target's
 * WorkingHoursExceptions. The source type given to the constructor and the target type given to
 * Replicate need not match, and the table is filled only in the constructor.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.History;
using CylaLia.Core;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    using PostSharp.Patterns.Diagnostics;

    [ExtremelyLog(MemberLoggingOptions.ArrivalAndIfThrows)]
    class WorkingDaysExceptionsReplicator
    {
        /// <summary>
        /// Last date to replicate, inclusive: the loop in Replicate runs while the current date is
        /// not later than this value, so any time part on it also takes part in the comparison.
        /// </summary>
        private DateTime _tillDate;

        /// <summary>
        /// Maps every DayOfWeek to the time ranges worked on that day, in the order the source
        /// lines were read. A day with no source lines keeps an empty list, so a lookup never
        /// misses and such dates add nothing.
        /// </summary>
        private Dictionary<DayOfWeek, List<TimeRange>> _workingDays;

        /// <summary>
        /// Rejects the two sentinel dates MinValue and MaxValue before storing anything, then
        /// builds the weekday table from a calendar template's weekly lines. Any other date is
        /// accepted, including one before the company date, in which case Replicate adds no lines.
        /// </summary>
        public WorkingDaysExceptionsReplicator(ICalendarTemplate udo, DateTime tillDate)
        {
            if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
                throw new Exception("Invalid date.");
            if (udo == null)
                throw new Exception("Invalid Calendar Template data.");

            _tillDate = tillDate;

            InitializeWorkingDays(udo);

        }

        /// <summary>
        /// Same checks and setup as the template constructor, reading the weekly lines from a
        /// resource calendar instead.
        /// </summary>
        public WorkingDaysExceptionsReplicator(IResourceCalendar udo, DateTime tillDate)
        {
            if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
                throw new Exception("Invalid date.");
            if (udo == null)
                throw new Exception("Invalid Resource Calendar data.");

            _tillDate = tillDate;

            InitializeWorkingDays(udo);

        }
        /// <summary>
        /// Same checks and setup again, with an employee calendar as the source.
        /// </summary>
        public WorkingDaysExceptionsReplicator(IEmployeeCalendar udo, DateTime tillDate)
        {
            if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
                throw new Exception("Invalid date.");
            if (udo == null)
                throw new Exception("Invalid Resource Calendar data.");

            _tillDate = tillDate;

            InitializeWorkingDays(udo);
        }

        /// <summary>
        /// Writes exception lines into a calendar template. Example: the company date is Monday the
        /// 1st and the end date is Wednesday the 3rd. Monday holds 08:00-12:00 and 13:00-17:00,
        /// while Tuesday and Wednesday hold nothing. Exactly two lines are added, both dated the
        /// 1st.
        /// </summary>
        public void Replicate(ICalendarTemplate udo)
        {
            try
            {
                // Starts from the date the company connection reports, not from the system clock,
                // and steps one day at a time until past the end date.
                for (DateTime curDate = ConnectionHolder.GetCompanyDate(""); curDate <= _tillDate; curDate = curDate.AddDays(1))
                {
                    // The table holds all seven days, so this lookup always finds its key.
                    foreach (TimeRange tr in _workingDays[curDate.DayOfWeek])
                    {
                        // Positions the exceptions collection on its last line before the fields
                        // are set and Add is called.
                        udo.WorkingHoursExceptions.SetCurrentLine(udo.WorkingHoursExceptions.Count - 1);

                        udo.WorkingHoursExceptions.U_Date = curDate;
                        // TimeRange keeps only a time of day, so rebuilding a DateTime from its
                        // ticks gives that time on the first day of year one. For 08:30, 8.5 hours
                        // of ticks become 0001-01-01 08:30, while the date itself is carried by
                        // U_Date.
                        udo.WorkingHoursExceptions.U_FromTime = new DateTime(tr.StartTime.Ticks);
                        udo.WorkingHoursExceptions.U_ToTime = new DateTime(tr.EndTime.Ticks);

                        // Add counts as succeeded only when it returns 1. Any other result stops
                        // the whole run with an exception naming the date and range, and lines
                        // already added for earlier dates or ranges are not undone here.
                        if (udo.WorkingHoursExceptions.Add() != 1)
                            throw new Exception(String.Format("The following entry could not be added: {0} {1}-{2}", curDate, tr.StartTime, tr.EndTime));
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace, so callers see the same
                // exception whether it came from Add or from the collection.
                throw;
            }
        }

        /// <summary>
        /// Same loop as the template overload, targeting a resource calendar's exception lines.
        /// </summary>
        public void Replicate(IResourceCalendar udo)
        {
            try
            {
                for (DateTime curDate = ConnectionHolder.GetCompanyDate(""); curDate <= _tillDate; curDate = curDate.AddDays(1))
                {
                    foreach (TimeRange tr in _workingDays[curDate.DayOfWeek])
                    {
                        udo.WorkingHoursExceptions.SetCurrentLine(udo.WorkingHoursExceptions.Count - 1);

                        udo.WorkingHoursExceptions.U_Date = curDate;
                        udo.WorkingHoursExceptions.U_FromTime = new DateTime(tr.StartTime.Ticks);
                        udo.WorkingHoursExceptions.U_ToTime = new DateTime(tr.EndTime.Ticks);

                        if (udo.WorkingHoursExceptions.Add() != 1)
                            throw new Exception(string.Format("The following entry could not be added: {0} {1}-{2}", curDate, tr.StartTime, tr.EndTime));
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same loop again, targeting an employee calendar's exception lines.
        /// </summary>
        public void Replicate(IEmployeeCalendar udo)
        {
            try
            {
                for (DateTime curDate = ConnectionHolder.GetCompanyDate(""); curDate <= _tillDate; curDate = curDate.AddDays(1))
                {
                    foreach (TimeRange tr in _workingDays[curDate.DayOfWeek])
                    {
                        udo.WorkingHoursExceptions.SetCurrentLine(udo.WorkingHoursExceptions.Count - 1);

                        udo.WorkingHoursExceptions.U_Date = curDate;
                        udo.WorkingHoursExceptions.U_FromTime = new DateTime(tr.StartTime.Ticks);
                        udo.WorkingHoursExceptions.U_ToTime = new DateTime(tr.EndTime.Ticks);

                        if (udo.WorkingHoursExceptions.Add() != 1)
                            throw new Exception(string.Format("The following entry could not be added: {0} {1}-{2}", curDate, tr.StartTime, tr.EndTime));
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the weekday table from a resource calendar's WorkingHours lines, replacing any
        /// earlier table.
        /// </summary>
        private void InitializeWorkingDays(IResourceCalendar udo)
        {
            // All seven days are added up front so Replicate can index by any date's weekday,
            // since DayOfWeek has exactly these seven values.
            _workingDays = new Dictionary<DayOfWeek, List<TimeRange>>();
            _workingDays.Add(DayOfWeek.Monday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Tuesday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Wednesday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Thursday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Friday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Saturday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Sunday, new List<TimeRange>());

            // Moves the collection's current line to each index in turn, because the U_ fields
            // read whichever line is current.
            for (int i = 0; i < udo.WorkingHours.Count; i++)
            {
                udo.WorkingHours.SetCurrentLine(i);
                // Lines with a null or empty day are skipped.
                if (!string.IsNullOrEmpty(udo.WorkingHours.U_Day))
                {
                    // Day codes must match these three-letter upper-case values exactly. Any other
                    // code, such as a lower-case one, falls through the switch and its line is
                    // dropped without error.
                    switch (udo.WorkingHours.U_Day)
                    {
                        case "MON":
                            // Only the time of day is kept from each From and To value, so
                            // whatever date they carry is discarded. Several lines for the same
                            // day each add their own range.
                            _workingDays[DayOfWeek.Monday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "TUE":
                            _workingDays[DayOfWeek.Tuesday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "WED":
                            _workingDays[DayOfWeek.Wednesday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "THU":
                            _workingDays[DayOfWeek.Thursday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "FRI":
                            _workingDays[DayOfWeek.Friday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "SAT":
                            _workingDays[DayOfWeek.Saturday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "SUN":
                            _workingDays[DayOfWeek.Sunday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same table build as the resource calendar overload, reading a calendar template's lines.
        /// </summary>
        private void InitializeWorkingDays(ICalendarTemplate udo)
        {
            _workingDays = new Dictionary<DayOfWeek, List<TimeRange>>();
            _workingDays.Add(DayOfWeek.Monday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Tuesday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Wednesday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Thursday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Friday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Saturday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Sunday, new List<TimeRange>());

            for (int i = 0; i < udo.WorkingHours.Count; i++)
            {
                udo.WorkingHours.SetCurrentLine(i);
                if (!string.IsNullOrEmpty(udo.WorkingHours.U_Day))
                {
                    switch (udo.WorkingHours.U_Day)
                    {
                        case "MON":
                            _workingDays[DayOfWeek.Monday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "TUE":
                            _workingDays[DayOfWeek.Tuesday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "WED":
                            _workingDays[DayOfWeek.Wednesday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "THU":
                            _workingDays[DayOfWeek.Thursday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "FRI":
                            _workingDays[DayOfWeek.Friday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "SAT":
                            _workingDays[DayOfWeek.Saturday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "SUN":
                            _workingDays[DayOfWeek.Sunday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same table build, reading an employee calendar's lines.
        /// </summary>
        private void InitializeWorkingDays(IEmployeeCalendar udo)
        {
            _workingDays = new Dictionary<DayOfWeek, List<TimeRange>>();
            _workingDays.Add(DayOfWeek.Monday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Tuesday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Wednesday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Thursday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Friday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Saturday, new List<TimeRange>());
            _workingDays.Add(DayOfWeek.Sunday, new List<TimeRange>());

            for (int i = 0; i < udo.WorkingHours.Count; i++)
            {
                udo.WorkingHours.SetCurrentLine(i);
                if (!string.IsNullOrEmpty(udo.WorkingHours.U_Day))
                {
                    switch (udo.WorkingHours.U_Day)
                    {
                        case "MON":
                            _workingDays[DayOfWeek.Monday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "TUE":
                            _workingDays[DayOfWeek.Tuesday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "WED":
                            _workingDays[DayOfWeek.Wednesday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "THU":
                            _workingDays[DayOfWeek.Thursday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "FRI":
                            _workingDays[DayOfWeek.Friday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "SAT":
                            _workingDays[DayOfWeek.Saturday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                        case "SUN":
                            _workingDays[DayOfWeek.Sunday].Add(new TimeRange(udo.WorkingHours.U_FromTime.TimeOfDay, udo.WorkingHours.U_ToTime.TimeOfDay));
                            break;
                    }
                }
            }
        }
    }
}
