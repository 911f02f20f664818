/*
 * Reacts to context-menu clicks on employee-calendar forms after the command has run. For Add or
 * Delete, it passes the event and a newly created employee-calendar document to the shared row
 * helper, then disposes the context menu. Any other menu type is ignored.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.NLogBackend;

using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// Handles context-menu events only for forms of type DORBEFEN_EmpCalendar; the before-click
    /// handler does nothing, so commands proceed.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalendar")]
    [PostSharp.Patterns.Diagnostics.Log]
    class EmployeeCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The menu type is worked out again for the Delete branch. Any type other than Add or
            // Delete leaves the event untouched.
            if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.Add)
            {
                AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PFM_EMPLOYEE_CALENDAR) as IEmployeeCalendar);
                // Runs only after AddRow returns, so if AddRow throws, the menu is not disposed.
                DisposeContextMenu(menuEvent);
            }
            else if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.Delete)
            {
                DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PFM_EMPLOYEE_CALENDAR) as IEmployeeCalendar);
                // Disposal follows DeleteRow here, just as it follows AddRow in the Add branch.
                DisposeContextMenu(menuEvent);
            }
        }
    }
}
