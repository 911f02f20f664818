/*
 * Overrides five after-event item handlers with empty bodies, so got-focus, lost-focus,
 * combo-select, click and double-click events do nothing in this handler.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override calls base, so ApplicationItemEvent's own code for these five events does
        /// not run here.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
