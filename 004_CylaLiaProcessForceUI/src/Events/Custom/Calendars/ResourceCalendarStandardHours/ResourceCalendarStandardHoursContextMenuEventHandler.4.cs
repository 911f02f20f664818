/*
 * Blocks Find mode on resource-calendar standard-hours forms. Before the Find menu runs, it stops
 * the event from bubbling and unfreezes the current form, then releases the form's COM reference.
 * Other menus pass through unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendarStandardHours;
using CylaLia.ProcessForce.UI.Events.Custom.Calendars.Helpers;
using Newtonsoft.Json.Bson;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.NLogBackend;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarStandardHours
{
    /// <summary>
    /// Handles context-menu events only for forms of type DORBEFEN_RscCalStdHrs; Find is blocked here
    /// rather than carried out.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalStdHrs")]
    [PostSharp.Patterns.Diagnostics.Log]
    class ResourceCalendarStandardHoursContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281") // 1281 Find Mode
            {
                // Clearing the bubble flag keeps SAP Business One from entering Find mode.
                SetBubbleEvent(false);

                var form = menuEvent.CurrentForm;
                try
                {
                    // Errors from unfreezing are swallowed so they don't escape the menu handler.
                    form.Freeze(false);
                }
                catch
                {
                }
                finally
                {
                    // Placed in finally so the form's COM reference is released whether or not
                    // Freeze throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    form = null;
                }
            }
        }

    }
}
