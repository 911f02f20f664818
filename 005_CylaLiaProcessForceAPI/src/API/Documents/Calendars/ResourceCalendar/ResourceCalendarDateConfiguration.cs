/*
 * Builds the date configuration for one resource by loading that resource's calendar and passing
 * its three line collections to Read.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar
{
    /// <summary>A resource's calendar as the resource calendar view reads it (see CalendarDateConfiguration).</summary>
    public class ResourceCalendarDateConfiguration : CalendarDateConfiguration
    {
        public ResourceCalendarDateConfiguration(string token, string resourceCode)
        {
            var calendar = UdoFactoryClass.CreateDocument(token, ObjectTypes.ResourceCalendar) as IResourceCalendar;
            // A resource with no calendar, or whose calendar fails to load, is not read.
            if (calendar.GetByResourceCode(resourceCode))
            {
                Read(calendar.WorkingHours, calendar.WorkingHoursExceptions, calendar.Holidays);
            }
        }
    }
}
