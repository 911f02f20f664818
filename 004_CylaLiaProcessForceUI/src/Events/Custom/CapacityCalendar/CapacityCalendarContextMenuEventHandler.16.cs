/*
 * Handles context menu clicks on the capacity calendar form after the application has processed
 * them. MatrixContextMenuManager classifies each click. An Add_Row or Delete click then adds or
 * deletes a matrix row through a capacity calendar document created by UdoFactoryClass, and
 * disposes the context menu. Other click types, and all before-click events, are ignored.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.CapacityCalendar;


namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent(CapacityCalendarForm.FormType)]
    internal class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Add_Row returns early, so the Delete check below is reached only for other event
            // types.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add_Row)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oCapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar);
                // The menu is disposed only after the row change has run, in both branches.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oCapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
