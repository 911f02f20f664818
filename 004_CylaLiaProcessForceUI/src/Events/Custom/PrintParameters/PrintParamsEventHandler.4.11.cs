/*
 * Defines an ApplicationItemEvent subclass whose five before-event form callbacks (deactivate,
 * close, resize, key-down, menu-highlight) have empty bodies, replacing any base behavior for
 * those events.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each body leaves the ref itemEvent unchanged, so callers see the event exactly as passed
        /// in.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
