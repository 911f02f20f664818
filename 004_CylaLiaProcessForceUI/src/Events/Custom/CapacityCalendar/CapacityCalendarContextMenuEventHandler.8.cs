/*
 * Handles clicks on context menu entries of the DORBEFEN_CapCalendar form. After a click,
 * MatrixContextMenuManager classifies the event. For an add-new-row or delete entry, the handler
 * creates an empty capacity calendar document through UdoFactoryClass and passes it, with the
 * event, to the matching row operation. It then disposes the context menu. Other entry types are
 * left untouched, and the before-click handler does nothing.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Menu.Base;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.ContextMenuDefinitions;
using CylaLia.ProcessForce.API.Repositories;
using CylaLia.ProcessForce.API.Interfaces.Repository;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent(FormUid: "DORBEFEN_CapCalendar")]
    class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
               
            }
            catch (Exception e) { throw; }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The event type is looked up separately for each branch, so only AddNewRow and
                // Delete lead to a row change and a dispose.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddNewRow)
                {
                    // The document is created with an empty key and cast with as, so a factory
                    // result that is not an ICapacityCalendar reaches AddRow as null.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                    // The menu is disposed only after the row operation returns.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // Delete gets its own freshly created document, built the same way as for
                    // AddNewRow.
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (Exception e) { throw; }
        }
    }
}
