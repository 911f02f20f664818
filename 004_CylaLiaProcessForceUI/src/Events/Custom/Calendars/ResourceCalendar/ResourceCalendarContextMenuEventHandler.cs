/*
 * Handles clicks on the resource calendar form's matrix context menu. After the base handling, it
 * asks the matrix context menu helper which action was chosen. For add or delete, it passes a
 * newly created resource calendar document to the helper to change a matrix row, then disposes the
 * menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            // Only Add and Delete are handled here; any other event type falls through the switch
            // and nothing further happens.
            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.Add:
                    // A new document is requested from the factory on every click, typed through a
                    // cast to the resource calendar interface the helper expects.
                    MatrixContextMenuManager.AddRow(menuEvent,
                        (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar));
                    // The context menu is disposed only after the row change has been made.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    break;
                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    MatrixContextMenuManager.DeleteRow(menuEvent,
                        (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    break;
            }
        }
    }
}
