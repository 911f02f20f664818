/*
 * Responds to clicks on the context menu of the matrix registered by the event attribute. After a
 * click it asks the helper whether an add or a delete was chosen, changes the row through a newly
 * created operation time recording document, then disposes the menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_EmplTimeRec")]
    [DevLog]
    internal class OperationTimeRecordingEmplyeeTimeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty, so nothing happens before the click is processed.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var type = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
            // Any other menu type falls through with no row change and the menu is not disposed.
            if (type == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A new document instance is created for each click.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument<IOperationTimeRecording>());
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (type == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument<IOperationTimeRecording>());
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
