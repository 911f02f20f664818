/*
 * Declares an item-event handler that overrides five before-event callbacks of
 * ApplicationItemEvent with empty bodies, so each one returns without reading or changing the
 * event it is given.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {
        }

        /// <summary>
        /// itemEvent is passed by ref, but nothing is assigned to it here or in the other
        /// overrides, so the caller's event stays as it was.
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
