/*
 * Subclasses ApplicationItemEvent and overrides five after-event hooks (matrix link, matrix
 * collapse, validate, matrix load and data-source load) with empty bodies, so none of these events
 * does anything here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any inherited implementation is
        /// skipped too.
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
