/*
 * Overrides five before-phase event hooks of ApplicationItemEvent, and each override passes the
 * form UID and event straight to the base implementation, so every event here is handled exactly
 * as the base class handles it.
 */
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed by ref, so any change the base method makes to it reaches the
            // caller.
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }
        
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadBefore(FormUID, ref itemEvent);
        }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadBefore(FormUID, ref itemEvent);
        }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateBefore(FormUID, ref itemEvent);
        }
    }
}
