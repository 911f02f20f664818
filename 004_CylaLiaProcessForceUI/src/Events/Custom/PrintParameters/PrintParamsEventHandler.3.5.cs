/*
 * Overrides five before-event hooks of ApplicationItemEvent, and each one forwards the form ID and
 * event unchanged to the base implementation, so the handler behaves like its base class.
 */
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.UI.Events.Custom;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed by ref, so any change the base makes to it reaches the caller.
            base.OnMatrixLoadBefore( FormUID, ref itemEvent);
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Calling base keeps the inherited data-source handling in place.
            base.OnDataSourceLoadBefore( FormUID, ref itemEvent);
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateBefore(FormUID, ref itemEvent);
        }
    }
}
