/*
 * Overrides five form lifecycle "After" handlers of ApplicationItemEvent with empty bodies, so the
 * load, unload, activate, deactivate and close events run no custom logic; the PostSharp Log
 * attribute on each override still wraps every call.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so any base implementation of these events does not
        /// run for this handler.
        /// </summary>
        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }


        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
