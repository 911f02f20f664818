using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.CapacityCalendar
{
    /// <summary>Capacity calendar (UDO DORBEFEN_CapCalendar, header DORBEFEN_OCAL).</summary>
    public interface ICapacityCalendar : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_CalCode { get; set; }
        ICapacityCalendarResources Resources { get; }
        ICapacityCalendarPeriods Periods { get; }
    }

    /// <summary>Resources lines (table DORBEFEN_CAL1); as a collection, the current line.</summary>
    public interface ICapacityCalendarResources : IUDOChildBean, IEnumerable<ICapacityCalendarResources>
    {
        string U_CalCode { get; set; }
        string U_RscCode { get; set; }
    }

    /// <summary>Periods lines (table DORBEFEN_CAL2); as a collection, the current line.</summary>
    public interface ICapacityCalendarPeriods : IUDOChildBean, IEnumerable<ICapacityCalendarPeriods>
    {
        string U_CalCode { get; set; }
        int U_CalPrdCode { get; set; }
        DateTime U_StartDate { get; set; }
        DateTime U_StartTime { get; set; }
        DateTime U_EndDate { get; set; }
        DateTime U_EndTime { get; set; }
        double U_Availability { get; set; }
    }
}
