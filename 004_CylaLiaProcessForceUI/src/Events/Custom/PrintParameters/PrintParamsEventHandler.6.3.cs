/*
 * Overrides five before-event hooks (menu click and form data add, update, delete and load) with
 * empty bodies that do not call the base class, so no base behavior for these hooks runs here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds logging to this class's methods, so these empty hooks still
    /// leave log entries.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent is passed by reference but never changed, so the caller receives it
        /// exactly as passed.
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
