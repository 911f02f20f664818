/*
 * Subclasses the application item-event base and overrides five form "before" hooks with empty
 * bodies, so none of them does anything for this handler.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override calls the base method, so the base version of each hook never runs here, and
        /// itemEvent passes back unchanged.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
