/*
 * Overrides five after-events (matrix link and collapse presses, validation, matrix load and
 * data-source load) with empty bodies, so this handler does no work when any of them fires.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override here calls its base method, so any handling ApplicationItemEvent defines for
        /// these events does not run for this handler.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
