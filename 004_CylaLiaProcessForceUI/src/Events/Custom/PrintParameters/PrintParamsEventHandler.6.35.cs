/*
 * Handles application item events by overriding five before-event hooks (menu click, and form data
 * add, update, delete and load) with empty bodies, so none of these events triggers any action
 * here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Base-class hooks not overridden here keep their inherited behaviour.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any base handling of these events is
        /// replaced by nothing.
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
