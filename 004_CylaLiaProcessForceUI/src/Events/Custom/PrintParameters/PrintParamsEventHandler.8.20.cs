/*
 * Subclasses the application item-event base so that five after-event callbacks (matrix link,
 * matrix collapse, validation, matrix load and data-source load) take no action in this handler.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Extensibility;
using System.Runtime.CompilerServices;
using Assembly = System.Reflection.Assembly;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any base behaviour for these events is
        /// skipped; FormUID is ignored and the by-ref itemEvent is left unchanged.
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
