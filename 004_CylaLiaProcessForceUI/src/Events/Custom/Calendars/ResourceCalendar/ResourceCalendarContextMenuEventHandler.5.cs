/*
 * Adds or deletes matrix rows on the resource calendar form when a context-menu item is clicked,
 * acting only after the click has been processed. MatrixContextMenuManager classifies the click as
 * Add or Delete, performs the row operation against a resource calendar document, and then
 * disposes the context menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Factories;
using CylaLia.ProcessForce.UI.Events.Helpers;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == ContextMenuEventType.Add)
            {
                // The factory is called with an empty key on every click, and `as` passes null if
                // its result is not an IResourceCalendar.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCalendar) as IResourceCalendar);
                // The menu is disposed only after the row change, and only for Add or Delete
                // clicks.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCalendar) as IResourceCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
