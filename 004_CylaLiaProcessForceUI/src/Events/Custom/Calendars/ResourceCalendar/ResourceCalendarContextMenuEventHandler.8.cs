/*
 * Handles clicks on the resource calendar form's context menu after the click has been processed.
 * Insert-row and delete commands go to the shared static MatrixContextMenuManager, together with a
 * newly created resource calendar document. The menu entries come from
 * ResourceCalendarContextMenuInitializer, which builds them through the same manager when a matrix
 * is right-clicked.
 */
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;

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

            // The manager maps the raw menu event to a command type. Any type other than
            // insert-row or delete falls to the default branch and does nothing.
            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.InsertRow:
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCalendar) as IResourceCalendar);
                    // The context menu is disposed only after the row action has run, and only for
                    // these two commands.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    break;
                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCalendar) as IResourceCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    break;
                default:
                    break;
            }
        }
    }
}
