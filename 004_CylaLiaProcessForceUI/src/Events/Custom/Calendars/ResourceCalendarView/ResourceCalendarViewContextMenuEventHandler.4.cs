/*
 * Handles the "ConfStdHours" context menu entry on the resource calendar view: it makes sure the
 * standard hours configuration exists and then opens it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Calendars;
using CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarStandardHours;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarView
{
    [EnableEvent("DORBEFEN_RscCalView")]
    class ResourceCalendarViewContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "ConfStdHours")
            {
                // The configuration is created first when it is missing, so that the fixed record
                // "00000001" can be opened afterwards.
                if (!ResourceCalendarStandardHoursForm.IsConfigurationAvailable()) { ResourceCalendarStandardHoursForm.CreateConfiguration(); }
                FormOpener.OpenMasterDataForm("DORBEFEN_RscCalStdHrs", "00000001", ObjectTypes.Rsc_CalendarStandardHours, false);
            }
        }
    }
}
