/*
 * Overrides five before-event hooks of ApplicationItemEvent (menu click and form data add, update,
 * delete and load) with empty bodies, so those events pass through this handler without any change
 * to the ref itemEvent.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using global::PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// PostSharp's Log aspect adds tracing to this class's methods, so calls to the empty hooks can
    /// still appear in logs.
    /// </summary>
    [Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
