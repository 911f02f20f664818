/*
 * Handles five "before" form events (deactivate, close, resize, key down, menu highlight) for
 * print parameters; each handler only sets the inherited BubbleEvent flag to true and never reads
 * FormUID or itemEvent.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Each override sets BubbleEvent itself, so it does not rely on what the flag held
            // beforehand.
            BubbleEvent = true;
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }


    }
}
