/*
 * After a context menu entry on the resource calendar form is clicked, MatrixContextMenuManager
 * classifies the click. Add and delete clicks are forwarded to its row operation along with a new
 * resource calendar document, and the menu is then disposed. Any other kind of click is ignored,
 * and the before-click hook does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A new document is created on every click with an empty string argument; the as
                // cast passes null if the factory returns something other than IResourceCalendar.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar) as IResourceCalendar);
                // Dispose runs only after the row has been added, so the menu still exists while
                // AddRow reads the event.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else
            {
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) != MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // Clicks that are neither add nor delete leave the menu undisposed.
                    return;
                }
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar) as IResourceCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
