/*
 * Carries the resource calendar code that the view form's custom data connector works with.
 */
using CylaLia.ProcessForce.Tools.Calendars;
using CylaLia.Core.UI.HTMLControls.CustomController;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarView
{
    public class ResourceCalendarViewData : CustomDataConnector
    {
        public int ResourceCalendarCode { get; set; }
    }
}
