/*
 * Overrides five before-stage item event handlers of ApplicationItemEvent. Each one passes the
 * form ID and event unchanged to the base handler, so the only thing each override adds is the
 * PostSharp Log aspect.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.Views.PrintParameters;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log aspect wraps the call with logging. Removing an override keeps the base
        /// behavior but drops that logging.
        /// </summary>
        [Log]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Passing itemEvent by ref lets any changes the base handler makes reach the caller.
            base.OnClickBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);
        }
    }
}
