/*
 * After a context-menu click on DORBEFEN_CapCalendar, MatrixContextMenuManager classifies the
 * event. For Add or Delete, a new empty capacity calendar document from the UDO factory is passed
 * to AddRow or DeleteRow, and then the context menu is disposed. Every other event type, and the
 * before-click phase, leaves everything unchanged.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The document is created with an empty key, and `as` gives null rather than
                // throwing if the factory's object is not an ICapacityCalendar.
                MatrixContextMenuManager.AddRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfCapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar);
                // Disposal happens only after the row change, in both the Add and Delete branches.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfCapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
