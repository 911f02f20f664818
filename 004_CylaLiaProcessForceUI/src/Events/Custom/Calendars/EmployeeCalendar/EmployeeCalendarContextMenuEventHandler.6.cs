/*
 * Handles context-menu clicks on the form named in the EnableEvent attribute. After a click,
 * MatrixContextMenuManager classifies it as Create or Delete and adds or deletes a matrix row,
 * passing a new employee calendar document from UdoFactoryClass.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.MenuEvents;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal class EmployeeCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Left empty, so nothing is done or cancelled before the menu action runs.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Any event type other than Create or Delete falls through with no action, and the
            // context menu stays in place.
            if(MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Create)
            {
                // The cast uses as, so a factory result that is not an IEmployeeCalendar reaches
                // AddRow as null.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pf_EmployeeCalendar) as IEmployeeCalendar);
                // In both branches the menu is disposed only after the row change.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if(MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pf_EmployeeCalendar) as IEmployeeCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
