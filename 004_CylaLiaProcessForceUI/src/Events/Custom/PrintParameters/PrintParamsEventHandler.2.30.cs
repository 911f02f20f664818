/*
 * Overrides five "before" item-event hooks of ApplicationItemEvent so that each call is traced by
 * PostSharp's Log aspect while the handlers leave the passed item event unchanged.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent

    {
        /// <summary>
        /// The Log aspect records the call, which is all these overrides add, since their bodies
        /// hold no statements.
        /// </summary>
        [Log]
        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }
        [Log]
        public override void OnDoubleClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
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
        /// <summary>
        /// Like the other hooks, validation neither calls the base handler nor writes to the ref
        /// itemEvent.
        /// </summary>
        [Log]
        public override void OnValidateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            
        }

    }
}
