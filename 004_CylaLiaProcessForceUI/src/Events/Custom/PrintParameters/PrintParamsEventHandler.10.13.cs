/*
 * Overrides five form hooks of ApplicationItemEvent that run after load, unload, activate,
 * deactivate and close, and each one only passes the form UID and event on to the base class, so
 * the base class's handling stays in effect.
 */
using CylaLia.Core.UI.Events;
using NLog;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Internal, so only code in the same assembly can reference it.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed on by ref, so any change the base method makes to it reaches the
        /// caller.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
           
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
           
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);
          
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
           
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormCloseAfter(FormUID, ref itemEvent);
         
        }
    }
}
