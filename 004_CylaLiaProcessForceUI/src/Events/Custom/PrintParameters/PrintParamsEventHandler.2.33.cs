/*
 * Handles item events for a print-parameters form by overriding five "before" hooks of
 * ApplicationItemEvent, each passing the form UID and event straight to the base implementation,
 * so behaviour matches the base class.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds diagnostic logging around this class's methods.
    /// </summary>
    [PostSharp.Patterns.Diagnostics.Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so any change the base makes reaches the caller.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadBefore(FormUID, ref itemEvent);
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
