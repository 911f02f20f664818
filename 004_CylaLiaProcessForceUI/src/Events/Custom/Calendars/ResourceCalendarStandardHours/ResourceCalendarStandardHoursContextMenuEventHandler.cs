/*
 * Stops the default handling of menu "1281" on the registered form before it runs, then unfreezes
 * that form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarStandardHours
{
    [EnableEvent("DORBEFEN_RscCalStdHrs")]
    class ResourceCalendarStandardHoursContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281")
            {
                // With bubbling off, the original menu action does not proceed.
                SetBubbleEvent(false);
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    // Any error from Freeze is ignored, and the finally block still releases the
                    // COM form reference.
                    form.Freeze(false);
                }
                catch { }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
