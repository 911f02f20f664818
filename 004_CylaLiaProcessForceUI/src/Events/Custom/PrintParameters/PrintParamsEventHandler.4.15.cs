/*
 * Overrides five before-event hooks of ApplicationItemEvent, for menu click and form data add,
 * update, delete and load, each with an empty body that does not call the base implementation.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [SafeLogOnDebug]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent is passed by ref but left unchanged here, so the caller gets back the same
        /// event value.
        /// </summary>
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
