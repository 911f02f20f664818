/*
 * Intercepts the menu item with UID "1281" on the standard-hours resource calendar form before its
 * action runs. It stops the event from bubbling, unfreezes the current form and releases its COM
 * reference.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarStandardHours
{
    /// <summary>
    /// Handles context menu events only for forms of type DORBEFEN_RscCalStdHrs.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalStdHrs")]
    internal class ResourceCalendarStandardHoursContextMenuEventHandler: ApplicationContextMenuEvent
    {
       
         public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
            
            if (menuEvent.MenuUID == "1281")
            {
                // Setting the flag to false keeps the event from passing on to further handling.
                this.SetBubbleEvent(false);
                var currentForm = menuEvent.CurrentForm;
                try
                {
                    currentForm.Freeze(false);
                }
                catch
                {
                    //do nothing
                }
                finally
                {
                    // This runs in finally, so the COM form reference is released even when Freeze
                    // throws and the catch swallows the error.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                }
            }
        }
    }
}
