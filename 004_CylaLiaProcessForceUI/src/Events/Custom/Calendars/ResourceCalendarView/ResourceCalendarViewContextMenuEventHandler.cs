/*
 * Reacts to context menu clicks on the resource calendar view form: after the "ConfStdHours" item
 * is clicked, it makes sure the standard-hours configuration exists and then opens its master data
 * form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;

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
                // The configuration is created only when this check fails, and always before the
                // form below is opened.
                if (!Forms.Custom.Calendars.ResourceCalendarStandardHours.ResourceCalendarStandardHoursForm.IsConfigurationAvailable())
                {
                    Forms.Custom.Calendars.ResourceCalendarStandardHours.ResourceCalendarStandardHoursForm.CreateConfiguration();
                }

                // Every click opens the same record key, "00000001".
                FormOpener.OpenMasterDataForm("DORBEFEN_RscCalStdHrs", "00000001", ObjectTypes.DORBEFEN_ORSR, false);
            }
        }
    }
}
