/*
 * Intercepts menu item "1281" on the resource calendar standard hours form before it runs. The
 * default handling is cancelled, the form is unfrozen and its COM reference is released. Other
 * menu items pass through untouched.
 */
using CylaLia.ProcessForce.Application;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.MetaObjects;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Messages;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarStandardHours
{
    [EnableEvent("DORBEFEN_RscCalStdHrs")]
    internal class ResourceCalendarStandardHoursContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281")
            {
                SetBubbleEvent(false);
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    // Unfreeze errors are swallowed, and the finally block still releases the
                    // form.
                    form.Freeze(false);
                }
                catch
                {

                }
                finally {
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
