/*
 * Overrides five before-event hooks of ApplicationItemEvent with empty bodies, so for
 * item-pressed, key-down, got-focus, lost-focus and combo-select events none of the base class's
 * code for these hooks runs.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {
        }
        /// <summary>
        /// No base call is made here or in the other overrides, and the ref event is left
        /// unchanged.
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
