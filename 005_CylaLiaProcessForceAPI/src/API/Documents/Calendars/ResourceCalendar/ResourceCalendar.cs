/*
 * Maps a resource calendar document: a header keyed by Code that names its resource in
 * U_ResourceCode, and three line tables for working hours, dated exceptions and holidays.
 * GetByResourceCode finds the calendar's Code with CalendarLookup and loads the document by it;
 * this is how ResourceCalendarUpdater and ResourceCalendarDateConfiguration reach a resource's
 * calendar. A second partial part adds DS_ResourceTableCode, which turns the stored resource code
 * into the key of the resource's master data record.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars;

namespace CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar
{
    [UDOObject(ObjectTypes.ResourceCalendar, ObjectTypes.RscCalendar, ObjectTypes.udoResourceCalendar, ObjectTypes.moResourceCalendar, ObjectTypes.ResourceCalendarDocument)]
    public partial class ResourceCalendar : UDOBean, IResourceCalendar
    {
        private readonly ResourceCalendarWorkingHours workingHours;
        private readonly ResourceCalendarWorkingHoursExceptions workingHoursExceptions;
        private readonly ResourceCalendarHolidays holidays;

        /// <summary>
        /// Each child collection is created with this calendar as its master and registered under
        /// the name of the property that exposes it.
        /// </summary>
        public ResourceCalendar(string token) : base(token)
        {
            workingHours = RegisterChild(new ResourceCalendarWorkingHours(this), "WorkingHours");
            workingHoursExceptions = RegisterChild(new ResourceCalendarWorkingHoursExceptions(this), "WorkingHoursExceptions");
            holidays = RegisterChild(new ResourceCalendarHolidays(this), "Holidays");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_RscCalendar"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORCL"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Holds the resource code, not the key of the resource's record; DS_ResourceTableCode
        /// looks up that key.
        /// </summary>
        public string U_ResourceCode { get { return Get<string>(); } set { Set(value); } }

        public IResourceCalendarWorkingHours WorkingHours
        {
            get { return workingHours; }
        }

        public IResourceCalendarWorkingHoursExceptions WorkingHoursExceptions
        {
            get { return workingHoursExceptions; }
        }

        public IResourceCalendarHolidays Holidays
        {
            get { return holidays; }
        }

        /// <summary>
        /// Searches the header table, prefixed with @, for the Code of a row whose U_ResourceCode
        /// equals the argument; if several rows match, the Code on the recordset's current row is
        /// used.
        /// </summary>
        public bool GetByResourceCode(string resourceCode)
        {
            string code = CalendarLookup.FindCode(Token, TableName, "U_ResourceCode", resourceCode);
            if (code == null)
            {
                // With no match the object is cleaned and ErrorDescription names the resource; for
                // example, resource R1 gives "The resource R1 has no calendar.".
                Clean();
                ErrorDescription = string.Format("The resource {0} has no calendar.", resourceCode);
                return false;
            }
            // Also returns false when loading by the found Code returns anything other than 0.
            return GetByKey(code) == 0;
        }
    }

    public class ResourceCalendarWorkingHours : ChildBeans<IResourceCalendarWorkingHours>, IResourceCalendarWorkingHours
    {
        public ResourceCalendarWorkingHours(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            // Line tables RCL1 to RCL3 have the same fields as the employee calendar's lines and
            // no U_TemplateCode.
            get { return "DORBEFEN_RCL1"; }
        }

        public string U_Day { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_FromTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToTime { get { return Get<DateTime>(); } set { Set(value); } }
    }

    public class ResourceCalendarWorkingHoursExceptions : ChildBeans<IResourceCalendarWorkingHoursExceptions>, IResourceCalendarWorkingHoursExceptions
    {
        public ResourceCalendarWorkingHoursExceptions(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RCL2"; }
        }

        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_FromTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToTime { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class ResourceCalendarHolidays : ChildBeans<IResourceCalendarHolidays>, IResourceCalendarHolidays
    {
        public ResourceCalendarHolidays(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RCL3"; }
        }

        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar
{
    public partial interface IResourceCalendar
    {
        /// <summary>The key (Code) of the resource master data record of the calendar's resource (U_ResourceCode); empty when there is none.</summary>
        string DS_ResourceTableCode { get; }
    }

    public partial class ResourceCalendar
    {
        /// <summary>The resource screen opens its record by the table key; the calendar holds the resource code.</summary>
        public string DS_ResourceTableCode
        {
            // Each read runs a new query.
            get
            {
                // A null or empty resource code returns an empty string without querying.
                if (string.IsNullOrEmpty(U_ResourceCode))
                {
                    return string.Empty;
                }
                // Finds the Code of the row in @DORBEFEN_ORSC whose U_RscCode equals the
                // calendar's resource code. A missing row gives an empty string rather than null;
                // for example, resource R1 with no master record gives "".
                return CalendarLookup.FindCode(Token, "DORBEFEN_ORSC", "U_RscCode", U_ResourceCode) ?? string.Empty;
            }
        }
    }
}
