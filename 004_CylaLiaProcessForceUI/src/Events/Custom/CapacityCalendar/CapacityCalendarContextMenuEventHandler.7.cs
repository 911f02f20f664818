/*
 * Acts after a context-menu click on the DORBEFEN_CapCalendar form. MatrixContextMenuManager
 * classifies the click. For Create or Delete, a blank capacity calendar document from the UDO
 * factory is passed with the event to AddRow or DeleteRow, and then the context menu is disposed.
 * Other click types do nothing, and the before-click handler is empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.ObjectTypes;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.BL.Documents.CapacityCalendars;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Windows.Forms;


namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal class CapacityCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
         
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Create)
                {
                    // The as cast yields null if the factory returns an object that is not an
                    // ICapacityCalendar.
                    var emptyDoc = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)PF_OT.CapacityCalendar) as ICapacityCalendar;
                    MatrixContextMenuManager.AddRow(menuEvent, emptyDoc);
                    // Disposal happens only in the Create and Delete branches, after the row
                    // change.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    var emptyDoc = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)PF_OT.CapacityCalendar) as ICapacityCalendar;
                    MatrixContextMenuManager.DeleteRow(menuEvent, emptyDoc);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (System.Exception ex) {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
    }
}
