/*
 * Maps a calendar template document: a header with a code and a name, plus three line tables for
 * working hours by day, dated exceptions with times, and dated holidays. CalendarUpdater loads one
 * by key through the factory with ObjectTypes.CalendarTemplate, casts it to ICalendarTemplate and
 * copies its filled lines into employee and resource calendars. Each line class holds
 * U_TemplateCode, a field the calendar line classes lack and the updater does not copy.
 */
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate
{
    /// <summary>
    /// The attribute lists the three ObjectTypes values this class is declared under; the updater
    /// asks for ObjectTypes.CalendarTemplate.
    /// </summary>
    [UDOObject(ObjectTypes.CalendarTemplate, ObjectTypes.dorbefen_udo_CalTemplate, ObjectTypes.DORBEFEN_UDO_CalendarTemplate)]
    public class CalendarTemplate : UDOBean, ICalendarTemplate
    {
        private readonly CalendarTemplateWorkingHours workingHours;
        private readonly CalendarTemplateWorkingHoursExceptions workingHoursExceptions;
        private readonly CalendarTemplateHolidays holidays;

        /// <summary>
        /// Each child collection is created with this template as its master and registered under
        /// the same name as the property that exposes it. The three fields are set once here and
        /// only read afterwards.
        /// </summary>
        public CalendarTemplate(string token) : base(token)
        {
            workingHours = RegisterChild(new CalendarTemplateWorkingHours(this), "WorkingHours");
            workingHoursExceptions = RegisterChild(new CalendarTemplateWorkingHoursExceptions(this), "WorkingHoursExceptions");
            holidays = RegisterChild(new CalendarTemplateHolidays(this), "Holidays");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_CalTemplate"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCTL"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateName { get { return Get<string>(); } set { Set(value); } }

        public ICalendarTemplateWorkingHours WorkingHours
        {
            get { return workingHours; }
        }

        public ICalendarTemplateWorkingHoursExceptions WorkingHoursExceptions
        {
            get { return workingHoursExceptions; }
        }

        public ICalendarTemplateHolidays Holidays
        {
            get { return holidays; }
        }
    }

    /// <summary>
    /// Working hours lines identify their day by the string U_Day, while exception and holiday
    /// lines use a date. The updater copies U_Day, U_FromTime and U_ToTime but not U_TemplateCode.
    /// </summary>
    public class CalendarTemplateWorkingHours : ChildBeans<ICalendarTemplateWorkingHours>, ICalendarTemplateWorkingHours
    {
        public CalendarTemplateWorkingHours(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CTL1"; }
        }

        public string U_Day { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_FromTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToTime { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_TemplateCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class CalendarTemplateWorkingHoursExceptions : ChildBeans<ICalendarTemplateWorkingHoursExceptions>, ICalendarTemplateWorkingHoursExceptions
    {
        public CalendarTemplateWorkingHoursExceptions(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CTL2"; }
        }

        /// <summary>
        /// An exception pairs a date with a time range and remarks, and the updater copies all four
        /// fields to a calendar exception line.
        /// </summary>
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_FromTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToTime { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class CalendarTemplateHolidays : ChildBeans<ICalendarTemplateHolidays>, ICalendarTemplateHolidays
    {
        public CalendarTemplateHolidays(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CTL3"; }
        }

        /// <summary>
        /// A holiday holds only a date and remarks, and the updater copies both.
        /// </summary>
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateCode { get { return Get<string>(); } set { Set(value); } }
    }
}
