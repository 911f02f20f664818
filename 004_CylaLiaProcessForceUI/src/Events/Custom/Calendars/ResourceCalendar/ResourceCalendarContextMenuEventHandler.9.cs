/*
 * Handles clicks on the custom matrix context-menu entries of the resource calendar form. After a
 * click, it asks MatrixContextMenuManager which kind of entry was chosen. It then adds or deletes
 * a matrix row, passing a newly created resource calendar document, and disposes the menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent(FormsUIDConst.RscCalendar.FormUID)]
    internal class ResourceCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty: nothing is done before the click is processed.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The event type is read once per branch; any type other than Create or Delete falls
            // through both branches and nothing happens.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Create)
            {
                // Adding new row stuff
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument<IResourceCalendar>());
                // Disposal comes after AddRow, once menuEvent has been used for the row change.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // Deleting row stuff
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument<IResourceCalendar>());
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
