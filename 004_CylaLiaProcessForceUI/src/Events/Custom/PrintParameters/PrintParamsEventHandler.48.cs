/*
 * Overrides five before-event handlers of ApplicationItemEvent, each with an empty body, so none
 * of them acts on the events they receive.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets no state, since the class declares no fields.
        /// </summary>
        public PrintParamsEventHandler()
        {
            
        }       
        /// <summary>
        /// Neither reads nor changes the form ID or the by-ref event, and the four handlers below
        /// do the same.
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
