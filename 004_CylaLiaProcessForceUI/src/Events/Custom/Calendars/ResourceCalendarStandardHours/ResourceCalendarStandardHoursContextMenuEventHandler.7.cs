/*
 * Intercepts menu item "1281" on the resource calendar standard hours form before it runs. It
 * stops the event, unfreezes the form and releases the form's COM reference. Any other menu ID
 * passes through unchanged.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendarStandardHours;
using CylaLia.UI.Drawing;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarStandardHours
{
    [EnableEvent("DORBEFEN_RscCalStdHrs")]
    class ResourceCalendarStandardHoursContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281")
            {
                // Marks the event as not bubbling, so the menu's own action does not run for this
                // form.
                SetBubbleEvent(false);
                var form = menuEvent.CurrentForm;
                try
                {
                    // Any exception from unfreezing is swallowed, and the finally block still
                    // runs.
                    form.Freeze(false);
                }
                catch
                {
                }
                finally
                {
                    // The form comes from menuEvent.CurrentForm, so its COM reference is released
                    // here whether or not Freeze threw.
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
