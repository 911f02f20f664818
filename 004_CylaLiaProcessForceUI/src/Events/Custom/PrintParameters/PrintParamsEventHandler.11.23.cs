/*
 * Overrides five after-event callbacks inherited from ApplicationItemEvent with empty bodies, so
 * these events run no code here and the base versions are not called.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event arrives by ref, so a handler could change what the caller sees afterwards, but
        /// these empty bodies leave it untouched.
        /// </summary>
        [LogExceptionsAspect(AttributePriority = 2)]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogExceptionsAspect(AttributePriority = 2)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [LogExceptionsAspect(AttributePriority = 2)]
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [LogExceptionsAspect(AttributePriority = 2)]
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Adding data to the form triggers nothing here either.
        /// </summary>
        [LogExceptionsAspect(AttributePriority = 2)]
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
