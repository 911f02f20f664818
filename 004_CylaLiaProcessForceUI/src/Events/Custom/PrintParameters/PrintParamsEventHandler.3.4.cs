/*
 * Overrides five before-event hooks of ApplicationItemEvent with empty bodies, so those events
 * reach this handler and pass on with no action taken.
 */
using CylaLia.ProcessForce.UI.Custom;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds logging around the methods, so even these empty hooks leave a
    /// trace.
    /// </summary>
    [PostSharp.Patterns.Diagnostics.Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
