/*
 * Collects the data a resource calendar view needs for one date range. The public constructor
 * loads a resource calendar by code, stores the range and calls InitializeValues. That method
 * builds standard hours per weekday, overrides them from dated working-hours entries, and computes
 * dated working-hour entries for the range padded by one day. It then splits those entries into
 * holiday, working-day and exception lists. All results sit in public fields for callers to read
 * after construction.
 */
using System;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Documents.Calendars.Daily;
using CylaLia.ProcessForce.API.Collections;
using CylaLia.ProcessForce.API.UI.Forms.CustomForms.Others.Calendars.DateWithType;
using CylaLia.ProcessForce.API.Documents.Calendars.DailyRow;
using CylaLia.ProcessForce.API.Codes;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarView
{
    class ResourceCalendarViewActiveDatasource
    {

        private IResourceCalendar ResourceCalendar;
        public CalendarsDateWithType DatesWithType;
        public IDayOfWeekHoursList StandardHours;

        public DatesWithTypeList Holidays;
        public DatesWithTypeList WorkingDays;
        public DatesWithTypeList Exceptions;

        public DateTime StartDate;
        public DateTime EndDate;

        /// <summary>
        /// Private so the only way in is the coded constructor, which always fills every field.
        /// </summary>
        private ResourceCalendarViewActiveDatasource()
        {

        }

        public ResourceCalendarViewActiveDatasource(int resourceCalendarCode, DateTime startDate, DateTime endDate) : this()
        {
            ResourceCalendar = UdoFactory.CreateDocument(CompanyService, ObjectTypes.udoResourceCalendar) as IResourceCalendar;
            // The code is turned into a string key. The GetByKey result is not checked before
            // InitializeValues reads the calendar.
            ResourceCalendar.GetByKey(resourceCalendarCode.ToString());
            StartDate = startDate;
            EndDate = endDate;

            InitializeValues();
        }

        /// <summary>
        /// The foreach loop overwrites standard hours with each dated entry's TimeOut minus TimeIn
        /// for that entry's weekday. A Monday entry from 8:00 to 16:00 sets Monday to 8 hours.
        /// Later entries on the same weekday replace earlier ones, and entries without a date are
        /// skipped.
        /// </summary>
        void InitializeValues()
        {
            StandardHours = ResourceCalendar.CalendarWorkingHoursCollection.CalculateStandardHoursForDaysOfWeek();
            foreach (ICalendarWorkingHours item in ResourceCalendar.CalendarWorkingHoursCollection)
            {
                if (item.Date == null) continue;
                DayOfWeekHours dh = StandardHours.Find(delegate (DayOfWeekHours d) { return d.DayOfWeek == item.Date.Value.DayOfWeek; });
                if (dh != null) dh.Hours = item.TimeOut - item.TimeIn;
            }


            // The range is padded by a day on each side, so viewing 1 to 31 January computes 31
            // December to 1 February.
            DatesWithType = ResourceCalendar.CalculateWorkingHours(StartDate.AddDays(-1), EndDate.AddDays(1));

            Holidays = DatesWithType.GetAllWithType(CalendarDateType.Holiday);
            WorkingDays = DatesWithType.GetAllWithType(CalendarDateType.WorkingDay);
            Exceptions = DatesWithType.GetAllWithType(CalendarDateType.Exception);
        }
    }
}
