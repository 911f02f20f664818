using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate
{
    /// <summary>Calendar template (UDO DORBEFEN_CalTemplate, header DORBEFEN_OCTL): working hours,
    /// their exceptions and holidays that resource calendars are made from.</summary>
    public interface ICalendarTemplate : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_TemplateCode { get; set; }
        string U_TemplateName { get; set; }
        ICalendarTemplateWorkingHours WorkingHours { get; }
        ICalendarTemplateWorkingHoursExceptions WorkingHoursExceptions { get; }
        ICalendarTemplateHolidays Holidays { get; }
    }

    /// <summary>WorkingHours lines (table DORBEFEN_CTL1); as a collection, the current line.</summary>
    public interface ICalendarTemplateWorkingHours : IUDOChildBean, IEnumerable<ICalendarTemplateWorkingHours>
    {
        string U_Day { get; set; }
        DateTime U_FromTime { get; set; }
        DateTime U_ToTime { get; set; }
        string U_TemplateCode { get; set; }
    }

    /// <summary>WorkingHoursExceptions lines (table DORBEFEN_CTL2); as a collection, the current line.</summary>
    public interface ICalendarTemplateWorkingHoursExceptions : IUDOChildBean, IEnumerable<ICalendarTemplateWorkingHoursExceptions>
    {
        DateTime U_Date { get; set; }
        DateTime U_FromTime { get; set; }
        DateTime U_ToTime { get; set; }
        string U_Remarks { get; set; }
        string U_TemplateCode { get; set; }
    }

    /// <summary>Holidays lines (table DORBEFEN_CTL3); as a collection, the current line.</summary>
    public interface ICalendarTemplateHolidays : IUDOChildBean, IEnumerable<ICalendarTemplateHolidays>
    {
        DateTime U_Date { get; set; }
        string U_Remarks { get; set; }
        string U_TemplateCode { get; set; }
    }
}
