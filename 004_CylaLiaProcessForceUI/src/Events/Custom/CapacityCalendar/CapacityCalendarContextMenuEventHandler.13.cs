/*
 * Reacts to context-menu clicks on forms of type DORBEFEN_CapCalendar. After a click,
 * MatrixContextMenuManager classifies the event. For New or Delete, a capacity calendar document
 * is created through UdoFactoryClass and passed to AddRow or DeleteRow, and then the context menu
 * is disposed. Other event types, and every before-click event, do nothing beyond the base
 * handler.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Utils.CapacityCalendarPert;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CapCalendar")]
    internal class CapacityCalendarContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);

            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                default:
                    break;
            }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.New:
                    {
                        // A new document is created on each click, with an empty first argument.
                        // The as cast gives null if the factory returns something that is not an
                        // ICapacityCalendar.
                        MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                        // Disposal comes after the row change, so the menu is removed only once
                        // AddRow has finished with menuEvent.
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                    break;

                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    {
                        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                    break;

                default:
                    break;
            }
        }
    }
}
