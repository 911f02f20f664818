/*
 * After a context-menu click on the DORBEFEN_CapCalendar form, MatrixContextMenuManager classifies
 * the event. For Add or Delete it adds or deletes a matrix row against a newly created capacity
 * calendar document, then disposes the context menu. Other event types, and the before-click
 * phase, do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarContextMenuEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        public override void OnMenuClickAfter(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            var menuEventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
           
            if (menuEventType == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A new document is created on every click, and the `as` cast yields null if the
                // factory's result is not an ICapacityCalendar.
                MatrixContextMenuManager.AddRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                // Disposal runs only after an Add or Delete row change.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
