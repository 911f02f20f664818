/*
 * Declares the resource calendar form's data connector, which adds no members to
 * CustomDataConnector.
 */
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.HTMLControls.CustomController;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendar
{
    public class ResourceCalendarData : CustomDataConnector
    {
    }
}
