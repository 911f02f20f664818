/*
 * Acts on "DORBEFEN_CapCalendar" context-menu clicks once they have run. The click is classified
 * as Add or Delete, and the matching matrix row action is given a newly created capacity calendar
 * document. The context menu is disposed afterwards. The before-click step does nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            // The event type is read again in the else-if branch. Any type other than Add or
            // Delete leaves the menu in place.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // An empty key is passed to the factory. The `as` cast hands null to AddRow if the
                // created object is not an ICapacityCalendar.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otCapacityCalendar) as ICapacityCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otCapacityCalendar) as ICapacityCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
