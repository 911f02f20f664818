/*
 * Handles context-menu clicks on the "DORBEFEN_CapCalendar" form once the click is done.
 * MatrixContextMenuManager classifies the event. For Add or Delete, a capacity calendar document
 * is created through the UDO factory and passed with the event to AddRow or DeleteRow. The context
 * menu is then disposed. Other event types, and the before-click stage, do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The event type can be read up to twice, once per branch test, and it picks which
                // row operation runs.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == ContextMenuEventType.Add)
                {
                    // The document is created with an empty key. Because of the "as" cast, it is
                    // null if the factory returns another type. The manager, not this handler,
                    // applies the row change to it.
                    ICapacityCalendar capacityCalendar = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                    MatrixContextMenuManager.AddRow(menuEvent, capacityCalendar);
                    // Disposal comes after the row change and happens only in the Add and Delete
                    // branches.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == ContextMenuEventType.Delete)
                {
                    // Delete builds its own fresh document the same way as Add.
                    ICapacityCalendar capacityCalendar = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                    MatrixContextMenuManager.DeleteRow(menuEvent, capacityCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
    }
}
