/*
 * Reacts to context-menu clicks on the employee-calendar form once the menu action has run. An add
 * or delete click becomes a matrix row insert or removal, given a new employee-calendar document
 * from the factory, and the context menu is then disposed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Overrides.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// Handles context-menu clicks only for forms of type DORBEFEN_EmpCalendar.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty, so no click is blocked or changed before the menu action.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The event type is read again for each branch, and any type other than add or delete
            // does nothing.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The as cast passes null if the created document is not an IEmployeeCalendar.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oEmployeeCalendar) as IEmployeeCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                // Returning here keeps the delete check from running for the same click.
                return;
            }
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oEmployeeCalendar) as IEmployeeCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }
        }
    }
}
