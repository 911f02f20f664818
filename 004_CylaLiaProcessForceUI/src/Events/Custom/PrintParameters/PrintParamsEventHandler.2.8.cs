/*
 * Overrides five "before" item-event callbacks of ApplicationItemEvent (click, double-click,
 * matrix link press, matrix collapse press, validate) with empty bodies, so this class adds no
 * handling for them. Each override carries the same ExtremelyLog attribute with Elevate set.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The ref itemEvent is never touched, so the event reaches later handling exactly as it
        /// arrived.
        /// </summary>
        [ExtremelyLog(Elevate = true)]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
       {
            // do nothing
       }

        [ExtremelyLog(Elevate = true)]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
       {
            // do nothing
       }

        [ExtremelyLog(Elevate = true)]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
       {
            // do nothing
       }

        [ExtremelyLog(Elevate = true)]
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // do nothing
        }

        /// <summary>
        /// Because this body is empty, the class adds no validation check of its own.
        /// </summary>
        [ExtremelyLog(Elevate = true)]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
       {
            // do nothing
       }
    }

}
