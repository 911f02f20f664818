/*
 * Handles clicks on the Capacity Calendar matrix context menu after the click has completed.
 * MatrixContextMenuManager classifies the event as Add or Delete. Each branch creates a new
 * capacity calendar document through UdoFactoryClass, passes it to the matching row operation, and
 * then disposes the context menu. Any other event type is ignored.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database.QueryFactory;
using CylaLia.ProcessForce.UI.Events.Helpers.UserDefinedQuerySelectionEvents;
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.Extensions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using API = CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Database;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    /// <summary>
    /// Use this class to handle events for Action matrixes in Capacity Calendar
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CapCalendar")]

    class CapacityCalendarContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // GetContextMenuEventType runs again in the else-if, so a click that is not Add gets
            // classified twice.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The document is created with an empty string and cast with as, so AddRow
                // receives null if the factory result is not an ICapacityCalendar.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.oCapacityCalendar) as ICapacityCalendar);
                // The menu is disposed only after the row change and only in the Add and Delete
                // branches.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.oCapacityCalendar) as ICapacityCalendar);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
