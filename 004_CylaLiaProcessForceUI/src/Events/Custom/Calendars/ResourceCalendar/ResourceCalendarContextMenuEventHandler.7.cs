/*
 * After a menu click on the resource calendar form, checks whether the click was an Add or a
 * Delete and hands a resource calendar document to MatrixContextMenuManager to add or delete a
 * matrix row, then disposes the context menu. Other event types do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The event type is looked up again in the else branch, so the second lookup runs
                // only when the first result is not Add.
                if ((MatrixContextMenuManager.GetContextMenuEventType(menuEvent)) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The document comes from CreateDocument with an empty first argument and the
                    // RESCALE object type; the "as" cast passes null if it is not an
                    // IResourceCalendar.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.RESCALE) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.RESCALE) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (Exception)
            {
                // Rethrows the caught exception unchanged with its original stack trace.
                throw;
            }
        }
    }
}
