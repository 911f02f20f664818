/*
 * Derives from ApplicationItemEvent and overrides five before-event hooks (form deactivate, close,
 * resize, key down, menu highlight) with empty bodies, so none of these events runs any code here.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The base implementation is not called, and itemEvent is passed by ref but left
        /// unchanged.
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
