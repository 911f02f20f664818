/*
 * Overrides five before-event hooks of ApplicationItemEvent with empty bodies, so none of them
 * calls the base implementation or changes the event it receives.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed by ref, so an override could replace the caller's instance; each
        /// body here leaves it unchanged.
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
