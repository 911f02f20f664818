/*
 * Intercepts the before-click of menu "1281" on the resource-calendar standard-hours form: it
 * clears the bubble flag, unfreezes the form and releases its COM reference, while every other
 * menu passes through unchanged.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Overrides.Calendars.ResourceCalendarStandardHours;
using CylaLia.ProcessForce.API.UI.Forms;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarStandardHours
{
    /// <summary>
    /// Handles context-menu clicks only for forms of type DORBEFEN_RscCalStdHrs.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalStdHrs")]
    internal class ResourceCalendarStandardHoursContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281")
            {
                // The flag is set before the form is touched, so it stays cleared even if
                // unfreezing fails.
                SetBubbleEvent(false);
                Form form = menuEvent.CurrentForm;

                try
                {
                    // Any error from unfreezing is swallowed, so this handler never throws to its
                    // caller.
                    form.Freeze(false);
                }
                catch
                {
                }
                finally
                {
                    // Runs on success or failure, so the form reference taken from the event is
                    // always released.
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
