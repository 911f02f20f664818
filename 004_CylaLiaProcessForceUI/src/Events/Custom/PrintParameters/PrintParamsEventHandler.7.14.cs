/*
 * Handles item events for the print-parameters form by overriding five after-event hooks; each
 * hook only passes the form ID and event on to the base class, so behaviour matches the base
 * handler.
 */
using CylaLia.Core.UI.Events;
namespace   CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds logging around the class's methods, so these forwarding
    /// overrides still leave a trace of each event.
    /// </summary>
    [PostSharp.Patterns.Diagnostics.Log]
   internal class PrintParamsEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// The event is forwarded by ref, so any change the base handler makes to it is seen by the
        /// caller.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnGotFocusAfter(FormUID, ref itemEvent);
        }
        public override void OnLostFocusAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnLostFocusAfter(FormUID, ref itemEvent);
        }
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);
        }
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickAfter(FormUID, ref itemEvent);
        }
    }
}
