using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars;

namespace CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar
{
    /// <summary>Resource calendar (UDO DORBEFEN_RscCalendar, header DORBEFEN_ORCL).</summary>
    public partial interface IResourceCalendar : ICalendar<IResourceCalendarWorkingHours, IResourceCalendarWorkingHoursExceptions, IResourceCalendarHolidays>, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ResourceCode { get; set; }

        /// <summary>Reads the calendar of the resource; false when the resource has none.</summary>
        bool GetByResourceCode(string resourceCode);
    }

    /// <summary>WorkingHours lines (table DORBEFEN_RCL1); as a collection, the current line.</summary>
    public interface IResourceCalendarWorkingHours : ICalendarWorkingHours, IEnumerable<IResourceCalendarWorkingHours>
    {
    }

    /// <summary>WorkingHoursExceptions lines (table DORBEFEN_RCL2); as a collection, the current line.</summary>
    public interface IResourceCalendarWorkingHoursExceptions : ICalendarWorkingHoursExceptions, IEnumerable<IResourceCalendarWorkingHoursExceptions>
    {
    }

    /// <summary>Holidays lines (table DORBEFEN_RCL3); as a collection, the current line.</summary>
    public interface IResourceCalendarHolidays : ICalendarHolidays, IEnumerable<IResourceCalendarHolidays>
    {
    }
}
