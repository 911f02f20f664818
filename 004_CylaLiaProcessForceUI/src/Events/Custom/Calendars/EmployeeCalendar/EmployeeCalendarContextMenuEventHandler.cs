/*
 * Handles context-menu clicks on the matrix registered under "DORBEFEN_EmpCalendar", acting only
 * after the click has run. Add and Delete clicks each get a new employee calendar document from
 * the factory and pass it with the menu event to MatrixContextMenuManager, which then disposes the
 * menu.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// Any menu type other than Add or Delete does nothing here, and its context menu is left
        /// in place.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if(MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The document is built with an empty first argument; the `as` cast gives null if
                // the factory returns another type.
                MatrixContextMenuManager.AddRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.EmployeeCalendar) as API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.EmployeeCalendar) as API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar);
                // Disposal comes after the row change, so it runs only once the row operation has
                // returned.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
