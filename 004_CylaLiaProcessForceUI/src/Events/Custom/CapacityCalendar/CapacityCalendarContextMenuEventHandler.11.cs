/*
 * Reacts after a context-menu click on the capacity calendar form. MatrixContextMenuManager
 * classifies the click; for Add or Delete, a capacity calendar document is built through
 * UdoFactoryClass and handed to AddRow or DeleteRow, and then the context menu is disposed. Any
 * other event type does nothing, and the before-click hook is empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    [Log]
    class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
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
                // The event type is looked up separately for each branch, so a Delete click is
                // classified twice. A type other than Add or Delete skips both the row change and
                // DisposeContextMenu.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The factory result is cast with "as", so a result that is not an
                    // ICapacityCalendar reaches AddRow as null instead of failing here.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.ptCapacityCalendar) as ICapacityCalendar);
                    // Disposal runs only after AddRow returns. If AddRow throws, the catch
                    // rethrows and the menu is not disposed.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                         MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // The document is built the same way as for Add. DeleteRow receives a fresh
                    // capacity calendar document.
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.ptCapacityCalendar) as ICapacityCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch
            {
                // Rethrowing keeps the original stack trace for any failure in the row or dispose
                // calls.
                throw;
            }
        }
    }
}
