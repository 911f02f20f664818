/*
 * Handles context-menu clicks on the "DORBEFEN_CapCalendar" form. After each click,
 * MatrixContextMenuManager classifies the event. For AddRow or Delete it runs the matching row
 * operation against a new capacity calendar document from UdoFactoryClass and then disposes the
 * context menu. Other event types pass through with no action, and the before-click handler is
 * empty.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty, so nothing is checked or cancelled before the menu action runs.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The type is computed once per branch, so a Delete click is classified twice.
                if(MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    // The document is built with an empty key and cast with as, so a factory
                    // result that is not an ICapacityCalendar reaches AddRow as null.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentTypeCapacityCalendar) as ICapacityCalendar);
                    // If AddRow throws, this disposal is skipped because the exception propagates
                    // first.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if(MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // Delete gets its own fresh document, built the same way as for AddRow.
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentTypeCapacityCalendar) as ICapacityCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, keeping its stack trace.
                throw;
            }
        }
    }
}
