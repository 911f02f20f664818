/*
 * Overrides five "before" item-event hooks of ApplicationItemEvent with empty bodies, so none of
 * them runs the base implementation for its event.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        [extreeme]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme]
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme]
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme]
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
