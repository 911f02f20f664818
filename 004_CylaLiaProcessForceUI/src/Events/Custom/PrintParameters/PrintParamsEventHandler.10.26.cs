/*
 * Overrides five after-event handlers of ApplicationItemEvent with empty bodies that never call
 * the base methods, so these events produce no action here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds logging around the methods here; priority 10 sets its order
    /// among other applied aspects.
    /// </summary>
    [Log(AttributePriority = 10)]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent parameter is passed by ref but left unchanged in every handler here.
        /// </summary>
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
