/*
 * Declares an item-event handler derived from ApplicationItemEvent whose before-stage overrides
 * for item press, key down, focus gain, focus loss and combo selection all have empty bodies.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {
        }

        /// <summary>
        /// None of these overrides calls the base method, so the base-class versions never run
        /// through this type.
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
