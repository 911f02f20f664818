/*
 * Handles print-parameter form events through five before-event overrides (menu click and form
 * data add, update, delete and load), all with empty bodies, so none changes itemEvent or calls
 * the base implementation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Interceptors;

using PItemEvent = CylaLia.Core.UI.Events.PItemEvent;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [extreeme]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// An empty override replaces the base method for menu clicks and never assigns through the
        /// ref parameter.
        /// </summary>
        [extreeme]
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme]
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }


        [extreeme]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
