/*
 * Handles clicks on a matrix context menu: after a click, it asks MatrixContextMenuManager whether
 * the event is an add or a delete, runs the matching row operation with a newly created employee
 * time recording document, then disposes the menu.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_EmplTimeRec")]
    internal class OperationTimeRecordingEmplyeeTimeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        
        /// <summary>
        /// Nothing runs before the click is processed.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Event types other than add and delete match neither branch, so no row changes and
            // the menu is not disposed.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // Each click creates its own document from an empty key; if the created object
                // does not implement IOperationTimeRecording, `as` passes null.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.EmployeeTimeRecording) as IOperationTimeRecording);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.EmployeeTimeRecording) as IOperationTimeRecording);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }

        
    }
}
