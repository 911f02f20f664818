using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar.Updater
{
    /// <summary>The employee calendar tool's update (see CalendarUpdater); the employee's calendar is
    /// made with the employee (employee master data).</summary>
    public class EmployeeCalendarUpdater : CalendarUpdater<IEmployeeCalendar, int>
    {
        public EmployeeCalendarUpdater(string token, string templateCode, List<int> employees)
            : base(token, templateCode, employees, ObjectTypes.EmployeeCalendar)
        {
        }

        protected override bool GetByOwner(IEmployeeCalendar calendar, int employeeId)
        {
            return calendar.GetByEmployeeId(employeeId);
        }
    }
}
