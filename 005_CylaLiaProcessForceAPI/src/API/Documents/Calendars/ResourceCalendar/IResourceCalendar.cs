using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars;

namespace CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar
{
    /// <summary>Resource calendar (UDO DORBEFEN_RscCalendar, header DORBEFEN_ORCL).</summary>
    public partial interface IResourceCalendar : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ResourceCode { get; set; }
        IResourceCalendarWorkingHours WorkingHours { get; }
        IResourceCalendarWorkingHoursExceptions WorkingHoursExceptions { get; }
        IResourceCalendarHolidays Holidays { get; }

        /// <summary>Reads the calendar of the resource; false when the resource has none.</summary>
        bool GetByResourceCode(string resourceCode);
    }

    /// <summary>WorkingHours lines (table DORBEFEN_RCL1); as a collection, the current line.</summary>
    public interface IResourceCalendarWorkingHours : IUDOChildBean, IEnumerable<IResourceCalendarWorkingHours>
    {
        string U_Day { get; set; }
        DateTime U_FromTime { get; set; }
        DateTime U_ToTime { get; set; }
    }

    /// <summary>WorkingHoursExceptions lines (table DORBEFEN_RCL2); as a collection, the current line.</summary>
    public interface IResourceCalendarWorkingHoursExceptions : IUDOChildBean, IEnumerable<IResourceCalendarWorkingHoursExceptions>
    {
        DateTime U_Date { get; set; }
        DateTime U_FromTime { get; set; }
        DateTime U_ToTime { get; set; }
        string U_Remarks { get; set; }
    }

    /// <summary>Holidays lines (table DORBEFEN_RCL3); as a collection, the current line.</summary>
    public interface IResourceCalendarHolidays : IUDOChildBean, IEnumerable<IResourceCalendarHolidays>
    {
        DateTime U_Date { get; set; }
        string U_Remarks { get; set; }
    }
}
