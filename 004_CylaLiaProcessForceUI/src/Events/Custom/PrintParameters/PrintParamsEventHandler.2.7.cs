/*
 * Overrides five "Before" item-event handlers with empty bodies, so these events do no work here
 * and are only traced by the PostSharp Log aspect on each method.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The override replaces the base class implementation instead of adding to it, because the
        /// body never calls base; the same holds for every handler below.
        /// </summary>
        [Log]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
