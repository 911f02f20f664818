/*
 * Overrides five before-event hooks of ApplicationItemEvent with empty bodies, so these form
 * events cause no work in this class.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds logging around this class's methods, so even these empty
    /// handlers are logged when called.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No base call, so the base class's version of this hook never runs.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
