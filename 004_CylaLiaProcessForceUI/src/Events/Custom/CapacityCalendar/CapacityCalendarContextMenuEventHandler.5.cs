/*
 * After a context-menu click on the "DORBEFEN_CapCalendar" form, MatrixContextMenuManager decides
 * whether the click meant add or delete. It then adds or deletes a matrix row, passing in a newly
 * created capacity calendar document, and disposes of the context menu. The before-click handler
 * is empty.
 */
#region << Using >>

using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;

using PostSharp.Patterns.Diagnostics;

#endregion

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
                // If the click is neither Add nor Delete, both checks fail and nothing runs, so
                // the context menu is not disposed either.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                    MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The factory is called with an empty string and ObjectTypes.CapacityCalendar,
                    // and the result is cast with as. If the factory returns some other type,
                    // AddRow receives null.
                    MatrixContextMenuManager.AddRow(
                        menuEvent,
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar);
                    // Disposal comes after the row change, so the menu still exists while AddRow
                    // runs.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                         MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // Each branch creates its own document instance, so DeleteRow never shares one
                    // with an earlier add.
                    MatrixContextMenuManager.DeleteRow(
                        menuEvent,
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
