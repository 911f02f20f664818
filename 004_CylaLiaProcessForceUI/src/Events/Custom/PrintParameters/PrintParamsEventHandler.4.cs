/*
 * Overrides five form-level "before" event handlers of ApplicationItemEvent, and each one only
 * forwards the same form UID and event reference to the base implementation.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed by ref, so any change the base handler makes to itemEvent reaches
        /// the caller that raised the event.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormCloseBefore(FormUID, ref itemEvent);
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeBefore(FormUID, ref itemEvent);
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Adds nothing to menu-highlight handling; behaviour is whatever the base class defines.
        /// </summary>
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }
    }
}
