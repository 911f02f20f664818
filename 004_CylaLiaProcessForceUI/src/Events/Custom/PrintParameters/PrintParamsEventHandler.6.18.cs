/*
 * Subclasses ApplicationItemEvent and overrides its menu-click hook and its form data add, update,
 * delete and load Before hooks with empty bodies, so this handler adds no work to those events.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremeDebug]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The ref itemEvent is never assigned or changed here, so the caller gets back the same
        /// event it passed in.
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
