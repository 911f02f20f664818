/*
 * Overrides five before-event hooks of ApplicationItemEvent with empty bodies, so each one
 * receives the form ID and the item event by reference but changes neither.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// PostSharp's Log aspect adds diagnostic logging around these methods, even though their
    /// bodies are empty.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
