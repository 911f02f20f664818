/*
 * Handles item events by deriving from ApplicationItemEvent; each of its five before-event
 * overrides only calls the base version with the same arguments, so its behavior is the base
 * class's.
 */
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Passing itemEvent by ref lets any change the base makes reach the caller; new logic
            // runs before or after that change depending on where it is placed.
            base.OnClickBefore(FormUID, ref itemEvent);
        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);
        }
    }
}
