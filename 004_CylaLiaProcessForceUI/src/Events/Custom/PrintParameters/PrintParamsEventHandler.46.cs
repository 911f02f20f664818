/*
 * Subclasses ApplicationItemEvent with five empty before-event overrides; since none calls the
 * base method, any base-class handling of these events is replaced by doing nothing.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters {
    internal class PrintParamsEventHandler : ApplicationItemEvent {
        /// <summary>
        /// Neither FormUID nor the ref itemEvent is read or assigned, so the caller gets the event
        /// back unchanged.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
