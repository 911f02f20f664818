/*
 * Handles context menu clicks on the capacity calendar form after they happen.
 * MatrixContextMenuManager classifies the event, and for Duplicate or Delete a freshly created
 * capacity calendar document is passed to AddRow or DeleteRow, after which the context menu is
 * disposed. Other event types do nothing, and the before-click hook is empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Duplicate)
            {
                // The document is created with an empty string key and cast with as, so a factory
                // result that is not an ICapacityCalendar reaches AddRow as null.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
