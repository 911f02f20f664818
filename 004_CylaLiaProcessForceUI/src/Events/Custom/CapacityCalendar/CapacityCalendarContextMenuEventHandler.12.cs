/*
 * After a menu click on a capacity calendar form, MatrixContextMenuManager classifies the click as
 * Add or Delete. The handler then adds or deletes a matrix row, passing a newly created capacity
 * calendar document, and disposes the context menu. Any other event type, and the before-click
 * handler, do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Actions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    /// <summary>
    /// Menu clicks are handled only for forms of type DORBEFEN_CapCalendar.
    /// </summary>
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
            public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
            {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The event type is looked up again in the else-if branch, so a Delete click is
                // classified twice.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // Because of the as cast, a factory result that is not an ICapacityCalendar is
                    // passed to the row operation as null.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                    // Dispose runs only after the row operation returns; if AddRow throws, the
                    // exception skips it.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }
       
        }
    }
}
