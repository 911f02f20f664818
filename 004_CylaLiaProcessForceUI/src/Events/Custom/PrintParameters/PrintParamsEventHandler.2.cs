/*
 * Overrides five before-phase item event hooks of ApplicationItemEvent (click, double-click,
 * matrix link, matrix collapse and validate), each with an empty body and no call to the base
 * method, so none of these events is handled here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        [ExtremeLog]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremeLog]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremeLog]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremeLog]
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The ref itemEvent is never reassigned, so the caller gets back the same event it passed
        /// in.
        /// </summary>
        [ExtremeLog]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
