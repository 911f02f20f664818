/*
 * Adds or removes matrix rows when a context-menu item is chosen on the form registered by
 * EnableEvent. After the click, MatrixContextMenuManager classifies the event, and an Insert or
 * Delete is passed on together with a newly created employee calendar document. The context menu
 * is then disposed. Nothing happens before the click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {

        /// <summary>
        /// Left empty, so before the click this handler neither cancels nor changes the menu event.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.Insert:
                    {
                        // Each click builds a fresh document from an empty key. The `as` cast
                        // yields null if the factory returns some other type.
                        MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar);
                        // Disposal happens only on the Insert and Delete paths; the default case
                        // leaves the menu untouched.
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                    }
                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    {
                        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar);
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
