/*
 * Handles context-menu clicks on DORBEFEN_CapCalendar forms after they happen. An add-row or
 * delete click goes to MatrixContextMenuManager together with a new capacity calendar document
 * from UdoFactoryClass, and the context menu is then disposed. Other menu event types, and the
 * before-click stage, are left alone.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;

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
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    // Each click creates a new document with an empty string as its first
                    // argument. The as-cast passes null if the factory returns something that is
                    // not an ICapacityCalendar.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    // Returning here skips the second event-type lookup once an add-row click has
                    // been handled.
                    return;
                }

                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
