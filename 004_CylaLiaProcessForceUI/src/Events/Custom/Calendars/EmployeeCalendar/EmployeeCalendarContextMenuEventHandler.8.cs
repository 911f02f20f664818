/*
 * Reacts to clicks on the matrix context menu of the employee calendar form. Once a click has been
 * processed, an add-row or delete request goes to the shared matrix menu helper together with a
 * fresh employee calendar document from the factory, and the context menu is then disposed. Clicks
 * of any other type are ignored.
 */
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using Helpers=CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal class EmployeeCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == Helpers.MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                Helpers.MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar);

                // The menu is disposed only after a handled add or delete. Other click types leave
                // it in place.
                Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }


            else if (Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                Helpers.MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar);

                Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
