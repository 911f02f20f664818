/*
 * Subclasses ApplicationItemEvent with five before-event overrides (item press, key down, focus
 * gain, focus loss and combo selection), each with an empty body that leaves the passed itemEvent
 * unchanged.
 */
using CylaLia.Core.UI.Events;

using CylaLia.Core.UI.WinForm.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [DebugLog]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed by ref, any assignment to it here would be visible to the
        /// caller, but none of these bodies makes one.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
