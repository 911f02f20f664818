/*
 * Overrides five pre-event form callbacks of ApplicationItemEvent (deactivate, close, resize,
 * key-down, menu highlight) with empty bodies, so none of their base implementations runs.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The class is excluded from PostSharp logging, and each override below opts back in with
    /// AttributeExclude = false, so those callbacks are still logged.
    /// </summary>
    [Log(AttributeExclude = true)]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent is passed by ref but left unchanged, so the event keeps the values it
        /// arrived with.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
