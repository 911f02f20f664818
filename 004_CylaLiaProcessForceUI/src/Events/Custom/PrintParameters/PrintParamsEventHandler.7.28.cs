/*
 * Overrides five after-event handlers of ApplicationItemEvent, and each body is empty, so focus,
 * lost-focus, combo-select, click and double-click events trigger no action here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds logging around this class's methods, so calls to these empty
    /// handlers can still show up in the logs.
    /// </summary>
    [PostSharp.Patterns.Diagnostics.Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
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
