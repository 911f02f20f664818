/*
 * Handles menu clicks on the resource calendar form. After the base class handles the click, it
 * asks MatrixContextMenuManager whether the click was an add or a delete entry, passes a new
 * resource calendar document to the matching row operation, and then disposes the context menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The before-click stage adds nothing of its own and only passes the event to the base
        /// class.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }
        [ExceptionLoggingAspect, LogException(LogLevel.Warning), ExtremeTraceLoggingAspect]

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            // Any event type other than Add or Delete falls through both branches, so no row
            // changes and the context menu is not disposed here.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The `as` cast gives null if the created document does not implement
                // IResourceCalendar, and AddRow then receives that null.
                MatrixContextMenuManager.AddRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar);
                // Disposal runs only after a row operation, so the menu built for this click is
                // removed once it has been used.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
