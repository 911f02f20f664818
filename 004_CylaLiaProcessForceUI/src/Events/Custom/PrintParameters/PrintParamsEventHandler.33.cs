/*
 * Overrides five before-stage item-event hooks of ApplicationItemEvent, covering item press,
 * key-down, focus gain and loss, and combo selection, each with an empty body.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.LoupeStructuredEvents;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {
        }

        /// <summary>
        /// The override does not call the base method, so no base behaviour for this event runs
        /// here.
        /// </summary>
        [ExtremeMethod]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremeMethod]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremeMethod]
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremeMethod]
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The ref itemEvent is left unchanged, as in the other four hooks.
        /// </summary>
        [ExtremeMethod]
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
