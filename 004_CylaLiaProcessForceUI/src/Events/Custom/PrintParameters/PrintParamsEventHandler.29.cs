/*
 * Handles item events with five before-event overrides that have empty bodies, so this class does
 * nothing on those events and never calls the base implementations.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	/// <summary>
	/// The trace attribute is set with IsEnabled false for this class.
	/// </summary>
	[ExtremelyDiagnosticsTrace(PropagateOutputToPublicMembers = false, IsEnabled = false)]
	internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {
        }

        /// <summary>
        /// The empty body leaves the ref itemEvent unchanged and skips any ApplicationItemEvent
        /// behaviour for this event.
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
