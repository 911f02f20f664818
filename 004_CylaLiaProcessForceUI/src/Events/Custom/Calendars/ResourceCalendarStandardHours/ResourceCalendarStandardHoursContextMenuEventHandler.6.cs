/*
 * Cancels menu UID 1281 on the form named in EnableEvent before standard handling, then unfreezes
 * the current form.
 */
using CylaLia.ProcessForce.API.Forecast;
using CylaLia.ProcessForce.UI.Events.MenuEvents;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarStandardHours
{
    [EnableEvent("DORBEFEN_RscCalStdHrs")]
    internal class ResourceCalendarStandardHoursContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281")
            {
                // Setting bubble to false stops the standard handling of 1281; other menu UIDs
                // pass through untouched.
                SetBubbleEvent(false);
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                // Any error from Freeze is swallowed, and the finally block still releases the COM
                // form reference.
                try
                {
                    form.Freeze(false);
                }
                catch { }
                finally { Memory.ReleaseComObject(form); }
            }
        }
    }
}
