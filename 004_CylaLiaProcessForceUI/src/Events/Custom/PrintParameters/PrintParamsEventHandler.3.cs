/*
 * Overrides five before-stage item event hooks from ApplicationItemEvent with empty bodies, which
 * replaces whatever the base class does for these events; each call does nothing beyond what the
 * attribute adds.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Although itemEvent is passed by ref, none of these overrides changes it, so the caller
        /// gets it back as it was.
        /// </summary>
        [ExtremeLoggingAspect] public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        [ExtremeLoggingAspect] public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        [ExtremeLoggingAspect] public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        [ExtremeLoggingAspect] public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        [ExtremeLoggingAspect] public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
