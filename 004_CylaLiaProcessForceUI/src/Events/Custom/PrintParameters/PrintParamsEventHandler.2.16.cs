/*
 * Subclasses ApplicationItemEvent and overrides five before-event handlers (click, double-click,
 * matrix link, matrix collapse and validate), each with an empty body, so none of them does
 * anything.
 */
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so the base class's handling of these
        /// five events does not run.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        { }
    }
}
