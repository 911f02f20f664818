/*
 * Copies one calendar template's lines into the calendars of a list of owners, which are employee
 * IDs or resource codes, and each subclass supplies how an owner's calendar is found. Update loads
 * the template once. Then, for each owner in list order, it creates a fresh calendar document,
 * loads it through GetByOwner, deletes all its working hours, exception and holiday lines, appends
 * the template's filled lines and calls Update. The first failure ends the run and leaves its text
 * in ErrorMessage; calendars of owners earlier in the list have already had Update called.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;

namespace CylaLia.ProcessForce.API.Documents.Calendars
{
    /// <summary>
    /// The calendar tools' update: the working hours, their exceptions and the holidays of a calendar
    /// template replace those of each given owner's (employee's, resource's) calendar. Update stops at
    /// the first owner without a calendar or whose calendar fails to update, with ErrorMessage.
    /// </summary>
    public abstract class CalendarUpdater<TCalendar, TOwner>
        where TCalendar : class, ICalendar<ICalendarWorkingHours, ICalendarWorkingHoursExceptions, ICalendarHolidays>
    {
        private readonly string token;
        private readonly string templateCode;
        private readonly List<TOwner> owners;
        private readonly ObjectTypes calendarType;

        protected CalendarUpdater(string token, string templateCode, List<TOwner> owners, ObjectTypes calendarType)
        {
            this.token = token;
            this.templateCode = templateCode;
            // A null list is treated as empty, so Update then only checks that the template loads
            // and returns true.
            this.owners = owners ?? new List<TOwner>();
            this.calendarType = calendarType;
        }

        /// <summary>
        /// Empty after a successful Update; after a failure it holds the template's error, the
        /// calendar's error, or an error prefixed with the owner.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>Reads the calendar of the owner; false when the owner has none.</summary>
        protected abstract bool GetByOwner(TCalendar calendar, TOwner owner);

        public bool Update()
        {
            ErrorMessage = string.Empty;
            var template = UdoFactoryClass.CreateDocument(token, ObjectTypes.CalendarTemplate) as ICalendarTemplate;
            if (template.GetByKey(templateCode) != 0)
            {
                ErrorMessage = template.ErrorDescription;
                return false;
            }
            foreach (TOwner owner in owners)
            {
                // A new document is created for each owner, so no lines or state from the previous
                // owner's calendar carry over.
                var calendar = UdoFactoryClass.CreateDocument(token, calendarType) as TCalendar;
                if (!GetByOwner(calendar, owner))
                {
                    ErrorMessage = calendar.ErrorDescription;
                    return false;
                }
                // Existing lines are removed first; without this the template's lines would be
                // appended after the old ones.
                Clear(calendar.WorkingHours);
                Clear(calendar.WorkingHoursExceptions);
                Clear(calendar.Holidays);
                // Add makes a new line current, and the setters that follow write to that line.
                // Only rows that IsRowFilled accepts are copied, and U_TemplateCode is not copied.
                foreach (var line in template.WorkingHours.Where(p => p.IsRowFilled()).ToList())
                {
                    calendar.WorkingHours.Add();
                    calendar.WorkingHours.U_Day = line.U_Day;
                    calendar.WorkingHours.U_FromTime = line.U_FromTime;
                    calendar.WorkingHours.U_ToTime = line.U_ToTime;
                }
                foreach (var line in template.WorkingHoursExceptions.Where(p => p.IsRowFilled()).ToList())
                {
                    calendar.WorkingHoursExceptions.Add();
                    calendar.WorkingHoursExceptions.U_Date = line.U_Date;
                    calendar.WorkingHoursExceptions.U_FromTime = line.U_FromTime;
                    calendar.WorkingHoursExceptions.U_ToTime = line.U_ToTime;
                    calendar.WorkingHoursExceptions.U_Remarks = line.U_Remarks;
                }
                foreach (var line in template.Holidays.Where(p => p.IsRowFilled()).ToList())
                {
                    calendar.Holidays.Add();
                    calendar.Holidays.U_Date = line.U_Date;
                    calendar.Holidays.U_Remarks = line.U_Remarks;
                }
                if (calendar.Update() != 0)
                {
                    // Prefixes the owner; for example, employee 12 gives "12: " followed by the
                    // calendar's error description.
                    ErrorMessage = string.Format("{0}: {1}", owner, calendar.ErrorDescription);
                    return false;
                }
            }
            return true;
        }

        private static void Clear(IUDOChildBean lines)
        {
            // Deletes from the last position down, so removing a row never moves a row not yet
            // deleted. With a Count of 3, positions 2, 1 and 0 are removed in turn.
            for (int i = lines.Count - 1; i >= 0; i--)
            {
                lines.DelRowAtPos(i);
            }
        }
    }
}
