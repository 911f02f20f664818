/*
 * Applies a calendar template to resource calendars, where each owner is a resource code.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.Updater
{
    /// <summary>The resource calendar tool's update (see CalendarUpdater).</summary>
    public class ResourceCalendarUpdater : CalendarUpdater<IResourceCalendar, string>
    {
        public ResourceCalendarUpdater(string token, string templateCode, List<string> resources)
            : base(token, templateCode, resources, ObjectTypes.ResourceCalendar)
        {
        }

        /// <summary>
        /// Finds each calendar by its resource code; a false result stops CalendarUpdater.Update
        /// with the calendar's error text.
        /// </summary>
        protected override bool GetByOwner(IResourceCalendar calendar, string resourceCode)
        {
            return calendar.GetByResourceCode(resourceCode);
        }
    }
}
