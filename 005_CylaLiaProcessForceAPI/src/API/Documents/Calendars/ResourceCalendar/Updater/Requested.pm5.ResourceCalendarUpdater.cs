using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;

namespace CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.Updater
{
    /// <summary>
    /// The resource calendar tool's update, as the employee calendar tool's: the working hours,
    /// their exceptions and the holidays of a calendar template replace those of each given
    /// resource's calendar. Update stops at the first resource without a calendar or whose calendar
    /// fails to update, with ErrorMessage.
    /// </summary>
    public class ResourceCalendarUpdater
    {
        private readonly string token;
        private readonly string templateCode;
        private readonly List<string> resources;

        public ResourceCalendarUpdater(string token, string templateCode, List<string> resources)
        {
            this.token = token;
            this.templateCode = templateCode;
            this.resources = resources ?? new List<string>();
        }

        public string ErrorMessage { get; private set; }

        public bool Update()
        {
            ErrorMessage = string.Empty;
            var template = UdoFactoryClass.CreateDocument(token, ObjectTypes.CalendarTemplate) as ICalendarTemplate;
            if (template.GetByKey(templateCode) != 0)
            {
                ErrorMessage = template.ErrorDescription;
                return false;
            }
            foreach (string resourceCode in resources)
            {
                var calendar = UdoFactoryClass.CreateDocument(token, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                if (!calendar.GetByResourceCode(resourceCode))
                {
                    ErrorMessage = calendar.ErrorDescription;
                    return false;
                }
                Clear(calendar.WorkingHours);
                Clear(calendar.WorkingHoursExceptions);
                Clear(calendar.Holidays);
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
                    ErrorMessage = string.Format("{0}: {1}", resourceCode, calendar.ErrorDescription);
                    return false;
                }
            }
            return true;
        }

        private static void Clear(IUDOChildBean lines)
        {
            for (int i = lines.Count - 1; i >= 0; i--)
            {
                lines.DelRowAtPos(i);
            }
        }
    }
}
