/*
 * After a context-menu click on a DORBEFEN_CapCalendar form, sorts the click into Copy or Delete
 * through MatrixContextMenuManager. For either type it creates a new capacity calendar document
 * and passes it with the event to AddRow or DeleteRow, then disposes the context menu. Any other
 * click type does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    /// <summary>
    /// Runs only for forms of type DORBEFEN_CapCalendar.
    /// </summary>
    [Log()]
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is checked or cancelled before the click.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The type is worked out again for the Delete branch, so each non-Copy click asks
                // MatrixContextMenuManager twice.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Copy)
                {
                    // The document is created with an empty key, and "as" gives null if the
                    // factory returns a different type.
                    var capacityCalendar = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar;                    
                    MatrixContextMenuManager.AddRow(menuEvent, capacityCalendar);
                    // The menu is disposed only after the row is added, so a failure in AddRow
                    // skips disposal.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    var capacityCalendar = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar;                    
                    MatrixContextMenuManager.DeleteRow(menuEvent, capacityCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (Exception)
            {
                // A bare "throw" passes the exception on with its stack trace unchanged.
                throw;
            }
        }
    }
}
