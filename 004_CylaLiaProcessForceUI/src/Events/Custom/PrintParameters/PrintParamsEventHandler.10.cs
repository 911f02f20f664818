/*
 * Overrides the after-event hooks of ApplicationItemEvent for form load, unload, activate,
 * deactivate and close with empty bodies, so these events take no extra action here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect records entry to and exit from these methods, so each event still
    /// leaves a trace.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            

        }
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
