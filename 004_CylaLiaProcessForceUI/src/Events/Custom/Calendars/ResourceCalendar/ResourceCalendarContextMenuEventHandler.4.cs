/*
 * Handles menu clicks on the resource calendar form after they are processed. The shared matrix
 * helper classifies each click. For an add-row or delete click, it gets a resource calendar
 * document from the factory, passes it to the helper to change the matrix row, and then disposes
 * the context menu. Other clicks are ignored.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Left empty: nothing is checked or cancelled before the click, so all work happens in the
        /// after handler.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The event type is looked up again for the delete branch, so a click that is neither
            // add-row nor delete falls through both branches and the menu is left as is.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
