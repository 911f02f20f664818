/*
 * Handles context menu clicks on the resource calendar view form: after the "ConfStdHours" item is
 * clicked, it makes sure a standard-hours configuration exists, then opens it in a master data
 * form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarStandardHours;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarView
{
    [EnableEvent("DORBEFEN_RscCalView")]
    class ResourceCalendarViewContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// Acts only after the click has been processed; any other menu ID is ignored.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "ConfStdHours")
            {
                // Creation runs before opening so the form is opened on an existing configuration.
                if (!ResourceCalendarStandardHoursForm.IsConfigurationAvailable())
                {
                    ResourceCalendarStandardHoursForm.CreateConfiguration();
                }

                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_RscCalStdHrs", "00000001", ObjectTypes.RsrcCalXML, false);
            }
        }
    }
}
