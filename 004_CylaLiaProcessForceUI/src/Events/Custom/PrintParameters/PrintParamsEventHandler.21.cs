/*
 * Item-event handler derived from ApplicationItemEvent whose five "before" overrides all have
 * empty bodies, so these events reach it without any action being taken.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;

    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// PostSharp's Log aspect adds logging around this class's methods, including the empty
    /// handlers.
    /// </summary>
    [Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {
        }

        /// <summary>
        /// Nothing here assigns to the ref itemEvent, so the caller gets it back unchanged.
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
