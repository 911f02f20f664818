/*
 * After a context menu click on a DORBEFEN_CapCalendar form, it asks MatrixContextMenuManager
 * which kind of click it was. For AddRow or Delete it passes a new capacity calendar object from
 * UdoFactoryClass to AddRow or DeleteRow, then calls DisposeContextMenu. Any other kind of click
 * does nothing, and so does the Before handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        { }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.AddRow)
            {
                AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                DisposeContextMenu(menuEvent);
            }
            else if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.Delete)
            {
                DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                DisposeContextMenu(menuEvent);
            }
        }
    }
}
