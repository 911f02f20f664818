/*
 * Handles add and delete clicks from the employee calendar form's matrix context menu, after the
 * base handler has run. In both cases an empty employee calendar document is created through the
 * UDO factory and passed with the menu event to the shared matrix helper, which adds or deletes
 * the row. The context menu is then disposed. Any other menu click gets only the base handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;


namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// Handles context menu events only for forms of type DORBEFEN_EmpCalendar.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal class EmployeeCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The before-click stage adds nothing of its own and only defers to the base handler.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            // The event type is checked here and again in the else branch, so anything other than
            // Add or Delete falls through untouched.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                var doc = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.EmployeeCalendar_ID) as  API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar;
                MatrixContextMenuManager.AddRow(menuEvent, doc);
                // The menu is disposed only after the row operation has returned.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                var doc = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.EmployeeCalendar_ID) as  API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar;
                MatrixContextMenuManager.DeleteRow(menuEvent, doc);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            
        }
    }
}
