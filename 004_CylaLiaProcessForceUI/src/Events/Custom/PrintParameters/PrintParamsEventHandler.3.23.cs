/*
 * Overrides five before-phase hooks of ApplicationItemEvent, each only forwarding FormUID and
 * itemEvent to the base implementation, so behaviour matches the base class apart from the
 * LogNLog.Debug attribute on every override.
 */
using CylaLia.Core.UI.Events;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        [LogNLog.Debug]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is forwarded by ref, so whatever the base sets on it reaches the caller;
            // dropping this call would skip the base handling entirely.
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }

        [LogNLog.Debug]
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadBefore(FormUID, ref itemEvent);
        }

        [LogNLog.Debug]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }

        [LogNLog.Debug]
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Same pass-through pattern as the other overrides, here for the form unload hook.
            base.OnFormUnLoadBefore(FormUID, ref itemEvent);
        }

        [LogNLog.Debug]
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateBefore(FormUID, ref itemEvent);
        }
    }
}
