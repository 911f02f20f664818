/*
 * Maps an employee calendar document: a header keyed by Code that names its employee in
 * U_EmployeeId, and three line tables for working hours, dated exceptions and holidays. The line
 * tables have the template's line fields apart from U_TemplateCode. GetByEmployeeId finds the
 * calendar's Code through CalendarLookup and then loads the document by that key;
 * EmployeeCalendarUpdater and EmployeeCalendarDateConfiguration both reach the data this way.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars;

namespace CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar
{
    /// <summary>
    /// Five ObjectTypes values are listed for this class; the updater and the date configuration
    /// request ObjectTypes.EmployeeCalendar.
    /// </summary>
    [UDOObject(ObjectTypes.EmployeeCalendar, ObjectTypes.eEmployeeCalendar, ObjectTypes.CT_OUDO_EmployeeCalendar, ObjectTypes.oEmployeeCalednar, ObjectTypes.EmployeeCalendar_ID)]
    public class EmployeeCalendar : UDOBean, IEmployeeCalendar
    {
        private readonly EmployeeCalendarWorkingHours workingHours;
        private readonly EmployeeCalendarWorkingHoursExceptions workingHoursExceptions;
        private readonly EmployeeCalendarHolidays holidays;

        /// <summary>
        /// The child collections are registered under the names of the properties that expose them,
        /// and CalendarUpdater reads them through ICalendar.
        /// </summary>
        public EmployeeCalendar(string token) : base(token)
        {
            workingHours = RegisterChild(new EmployeeCalendarWorkingHours(this), "WorkingHours");
            workingHoursExceptions = RegisterChild(new EmployeeCalendarWorkingHoursExceptions(this), "WorkingHoursExceptions");
            holidays = RegisterChild(new EmployeeCalendarHolidays(this), "Holidays");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_EmpCalendar"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OECL"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// This is the owner field that GetByEmployeeId matches against; it is an int, unlike the
        /// resource calendar's string code.
        /// </summary>
        public int U_EmployeeId { get { return Get<int>(); } set { Set(value); } }

        public IEmployeeCalendarWorkingHours WorkingHours
        {
            get { return workingHours; }
        }

        public IEmployeeCalendarWorkingHoursExceptions WorkingHoursExceptions
        {
            get { return workingHoursExceptions; }
        }

        public IEmployeeCalendarHolidays Holidays
        {
            get { return holidays; }
        }

        /// <summary>
        /// FindCode queries the header table, prefixed with @, for the Code of a row whose
        /// U_EmployeeId equals the argument, and returns null when no row matches.
        /// </summary>
        public bool GetByEmployeeId(int employeeId)
        {
            string code = CalendarLookup.FindCode(Token, TableName, "U_EmployeeId", employeeId);
            if (code == null)
            {
                // With no match the object is cleaned and ErrorDescription names the employee; for
                // example, employee 42 gives "The employee 42 has no calendar.", which
                // CalendarUpdater copies to its ErrorMessage.
                Clean();
                ErrorDescription = string.Format("The employee {0} has no calendar.", employeeId);
                return false;
            }
            // Returns true only when loading by the found Code returns 0; any other result gives
            // false.
            return GetByKey(code) == 0;
        }
    }

    public class EmployeeCalendarWorkingHours : ChildBeans<IEmployeeCalendarWorkingHours>, IEmployeeCalendarWorkingHours
    {
        public EmployeeCalendarWorkingHours(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ECL1"; }
        }

        public string U_Day { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_FromTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToTime { get { return Get<DateTime>(); } set { Set(value); } }
    }

    public class EmployeeCalendarWorkingHoursExceptions : ChildBeans<IEmployeeCalendarWorkingHoursExceptions>, IEmployeeCalendarWorkingHoursExceptions
    {
        public EmployeeCalendarWorkingHoursExceptions(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ECL2"; }
        }

        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_FromTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToTime { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class EmployeeCalendarHolidays : ChildBeans<IEmployeeCalendarHolidays>, IEmployeeCalendarHolidays
    {
        public EmployeeCalendarHolidays(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ECL3"; }
        }

        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
