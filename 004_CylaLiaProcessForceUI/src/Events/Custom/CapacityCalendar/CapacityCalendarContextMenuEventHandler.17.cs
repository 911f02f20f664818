/*
 * Acts on clicks in the capacity calendar form's matrix context menu once the application has
 * handled them. The helper sorts the event into Add or Delete. For either, the factory creates a
 * capacity calendar document with an empty key. The helper's row method gets that document, and
 * then the context menu is disposed. Other event types and the before-click hook change nothing.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    [LogAll]
    internal class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The event type is read again in the else-if, so a Delete click calls the helper
            // twice.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The as cast yields null rather than throwing if the created object does not
                // implement ICapacityCalendar.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.poCapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar);
                // Disposal follows the row change, so the menu stays available while the row is
                // added.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.poCapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
