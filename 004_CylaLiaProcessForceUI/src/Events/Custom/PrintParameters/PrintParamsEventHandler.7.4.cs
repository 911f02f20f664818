/*
 * Declares an ApplicationItemEvent subclass whose five after-event overrides each forward the form
 * ID and event to the base implementation, so it behaves like the base class.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed on by ref, so any change the base makes to it reaches the caller.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
        }       

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateAfter(FormUID, ref itemEvent);
        }           

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Dropping any base call would skip the base handling for that event.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }
    }
}
