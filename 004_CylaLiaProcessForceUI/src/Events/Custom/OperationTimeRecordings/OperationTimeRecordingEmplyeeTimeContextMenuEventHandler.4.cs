/*
 * Handles a matrix context menu click: after the click, the menu's event type selects adding or
 * deleting a row through MatrixContextMenuManager, each given a newly created operation time
 * recording document, and then the menu is disposed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_EmplTimeRec")]
    internal class OperationTimeRecordingEmplyeeTimeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty, so nothing runs before the click.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// Event types other than Add and Delete match neither branch, so the menu is not disposed.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The `as` cast yields null if the factory's object is not an
                // IOperationTimeRecording.
                MatrixContextMenuManager.AddRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording) as API.Documents.OperationTimeRecording.IOperationTimeRecording);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // Creates the document the same way as the Add branch; only the row operation
                // differs.
                MatrixContextMenuManager.DeleteRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording) as API.Documents.OperationTimeRecording.IOperationTimeRecording);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
