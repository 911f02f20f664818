/*
 * Overrides five before-hooks of ApplicationItemEvent with empty bodies, so click, double-click,
 * matrix link, matrix collapse and validate events handled here return at once without reading or
 * changing itemEvent.
 */
using CylaLia.Core.UI.Events;
using System.Timers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Klasa pomocnicza obsługująca zdarzenia Hook
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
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

        /// <summary>
        /// Although itemEvent is passed by ref, the empty body hands it back to the caller exactly
        /// as it was received.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
