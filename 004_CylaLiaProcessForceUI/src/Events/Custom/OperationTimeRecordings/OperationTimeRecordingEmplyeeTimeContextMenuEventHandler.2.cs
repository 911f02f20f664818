/*
 * Acts on context-menu clicks in the "DORBEFEN_EmplTimeRec" form after the menu runs. For add-row
 * or delete events, it builds an operation time recording document through the factory and passes
 * it to MatrixContextMenuManager to change the matrix, then disposes the menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Subscribes this handler only to the context-menu events raised for the "DORBEFEN_EmplTimeRec"
    /// form; other forms never reach it.
    /// </summary>
    [EnableEvent("DORBEFEN_EmplTimeRec")]
    class OperationTimeRecordingEmplyeeTimeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Does nothing before the click; all work happens in OnMenuClickAfter.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Any other event type matches neither branch, so no row changes and the menu is not
            // disposed.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddNewRow)
            {
                // The "as" cast gives null if the factory result is not an
                // IOperationTimeRecording, and AddRow then receives null.
                MatrixContextMenuManager.AddRow(menuEvent,UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptOperationTimeRecording) as IOperationTimeRecording);
                // Disposal follows the row change, so the manager finishes with menuEvent before
                // the menu is released.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if(MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptOperationTimeRecording) as IOperationTimeRecording);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
