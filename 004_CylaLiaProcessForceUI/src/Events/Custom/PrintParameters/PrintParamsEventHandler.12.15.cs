/*
 * Handles print-parameter item events by overriding five after-event callbacks of
 * ApplicationItemEvent, each with an empty body, so none of these events runs any code in this
 * class.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override receives the event by ref but neither reads nor changes it.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
