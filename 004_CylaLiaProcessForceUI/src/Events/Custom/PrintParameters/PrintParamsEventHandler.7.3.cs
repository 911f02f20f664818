/*
 * Supplies an item-event handler whose overrides for gained focus, lost focus, combo selection,
 * click and double click all have empty bodies, so it does nothing for each of these events.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The body is empty, so itemEvent is left unchanged even though it is passed by ref.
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
