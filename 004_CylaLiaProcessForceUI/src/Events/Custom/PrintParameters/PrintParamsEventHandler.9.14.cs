/*
 * Overrides five after-event form callbacks (load, unload, activate, deactivate and close), and
 * each passes its form ID and event straight to ApplicationItemEvent, so this handler behaves just
 * like its base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Custom.PrintParams;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// New logic for an event goes before or after that override's base call.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes reaches the caller.
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Dropping a base call would skip the base handling for that event.
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }
    }
}
