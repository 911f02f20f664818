/*
 * Overrides the menu-click and form data add, update, delete and load before-hooks of
 * ApplicationItemEvent with empty bodies.
 */
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override returns at once, reading nothing and leaving the ref itemEvent exactly as
        /// the caller passed it.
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
