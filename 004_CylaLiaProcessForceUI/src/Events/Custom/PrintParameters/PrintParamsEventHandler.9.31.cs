/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so each of these
 * events returns at once without calling the base class versions.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds logging around these methods, so calls still show in logs even
    /// though the bodies do nothing.
    /// </summary>
    [Log]
    [ProcessEvents]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
