/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies; none calls the
 * base method, so whatever the base class does for these events is not run for this handler.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Being internal, this class can only be referenced from code in its own assembly.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
         
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
